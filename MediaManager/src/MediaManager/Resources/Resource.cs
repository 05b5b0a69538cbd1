using System.Drawing;
using System.IO;

namespace Resources
{
    // Map pictures shipped inside the program (Resources/maps/<map>.png; "unknown" is the blank placeholder)
    public class Resource
    {
        public Image MapImage(string name)
        {
            Stream stream = typeof(Resource).Assembly.GetManifestResourceStream("maps." + name.ToLower() + ".png");
            // A map without an embedded picture gives null instead of throwing.
            return stream == null ? null : Image.FromStream(stream);
        }
    }
}
