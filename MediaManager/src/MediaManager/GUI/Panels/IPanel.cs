/*
 * Contract for panels that receive a Demo and GUIManager through UpdateTab.
 */
using ManagedDemoReader;
using MediaManager.Core;

namespace MediaManager.GUI.Panels
{
    public interface IPanel
    {
        void UpdateTab(Demo demo, GUIManager manager);
    }
}
