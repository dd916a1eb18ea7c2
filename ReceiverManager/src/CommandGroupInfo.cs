/*
 * Holds the commands of one group as a list, together with the group's enum value and a display
 * name taken from it in upper case.
 */
using System;
using System.Collections.Generic;
using QuadaLor.Core;

namespace ReceiverManager
{
    public class CommandGroupInfo : List<CommandInfo>
    {
        #region constructor
        public string CommandGroupName;
        public CommandGroupEnum GroupType;

        public CommandGroupInfo(string name)
        {
            CommandGroupName = name;
        }

        public CommandGroupInfo(CommandGroupEnum groupType)
        {
            GroupType = groupType;
            CommandGroupName = groupType.ToString().ToUpper();
        }

        #endregion

        #region Properties

        public string Name
        {
            // Characters 6–7 of the enum's hex text are its low byte when that text has eight
            // digits, so hex text 0000000A yields "0x0A - NAME".
            get { return $"0x{GroupType.ToString("X").Substring(6, 2)} - {CommandGroupName}"; }
        }

        #endregion

    }
}
