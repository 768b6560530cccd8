// Stand-in for the ThunderstoreInterface plugin: the list of installed mods it found to be
// AI-generated. The host fills it.
using System.Collections.Generic;

namespace ThunderstoreInterface
{
    public class ThunderstoreInterface
    {
        public static List<string> aigenMods = new List<string>();
    }
}
