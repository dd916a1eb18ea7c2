/*
 * Event data for a list-content change, passing error, cancel flag and user state straight to the
 * base.
 */
using System;
using System.ComponentModel;

namespace RaptorData
{
    public class ListContentChangedEventArgs : AsyncCompletedEventArgs
    {
        public ListContentChangedEventArgs(Exception e, bool canceled, object state) : base(e, canceled, state)
        {
            
        }
    }
}
