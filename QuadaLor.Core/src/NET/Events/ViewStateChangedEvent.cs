/*
 * Prism event reporting a view, named by string, together with its new state.
 */
using Prism.Events;

namespace QuadaLor.Core.NET.Events
{
    public class ViewStateChangedEvent : PubSubEvent<ViewStateInfo>
    { }

    public class ViewStateInfo
    {
        public string View;
        public ViewStateEnum ViewState;
    }
}
