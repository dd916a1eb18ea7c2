/*
 * Prism event requesting a UI command with untyped parameters; Active defaults to true.
 */
using Prism.Events;

namespace QuadaLor.Core.NET.Events
{
    public class UICommandInfo
    {
        public UICommandEnum Command;
        public object Parameters;
        public bool Active = true;
    }

    public class UICommandRequestEvent : PubSubEvent<UICommandInfo>
    { }
}
