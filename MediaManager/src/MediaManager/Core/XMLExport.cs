using System.Collections;
using System.Xml;
using ManagedDemoReader;

namespace MediaManager.Core
{
    // Writes what the program decoded of a demo to <demo file>.xml beside it
    public class XMLExport
    {
        public XMLExport(Demo demo)
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;

            using (XmlWriter writer = XmlWriter.Create(demo.DemoFullPath + ".xml", settings))
            {
                writer.WriteStartElement("demo");
                writer.WriteAttributeString("name", demo.DemoName);
                writer.WriteAttributeString("map", demo.MapName);
                writer.WriteAttributeString("mod", demo.Mod ?? string.Empty);

                writer.WriteStartElement("serverconfig");
                foreach (DictionaryEntry entry in demo.ServerConfig)
                {
                    writer.WriteStartElement("var");
                    writer.WriteAttributeString("name", entry.Key.ToString());
                    writer.WriteAttributeString("value", entry.Value.ToString());
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();

                writer.WriteStartElement("players");
                foreach (int slot in demo.Players.Keys)
                {
                    writer.WriteStartElement("player");
                    writer.WriteAttributeString("slot", slot.ToString());
                    writer.WriteAttributeString("name", Library.RemoveColorCodes(demo.Players[slot].Name));
                    writer.WriteAttributeString("team", demo.Players[slot].Team.ToString());
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();

                writer.WriteStartElement("chat");
                foreach (ChatMessage chat in demo.Chat)
                {
                    writer.WriteStartElement("message");
                    writer.WriteAttributeString("time", chat.timeString);
                    writer.WriteAttributeString("type", chat.messageType);
                    writer.WriteAttributeString("player", Library.RemoveColorCodes(chat.player));
                    writer.WriteString(Library.RemoveColorCodes(chat.Message));
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();

                writer.WriteStartElement("kills");
                foreach (Event frag in demo.FragEvents)
                {
                    writer.WriteStartElement("kill");
                    writer.WriteAttributeString("time", frag.TimeString);
                    writer.WriteAttributeString("attacker", Library.RemoveColorCodes(frag.AttackerName));
                    writer.WriteAttributeString("victim", Library.RemoveColorCodes(frag.VictimName));
                    writer.WriteAttributeString("weapon", frag.Weapon.ToString());
                    writer.WriteString(Library.RemoveColorCodes(frag.PopupString));
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();

                writer.WriteEndElement();
            }
        }
    }
}
