// Stand-in for Febucci.UI.Core.Parsing.EventMarker, an event tag found in a text (Text Animator for Unity).
namespace Febucci.UI.Core.Parsing
{
    public struct EventMarker
    {
        public string name;
        public string[] parameters;
    }
}
