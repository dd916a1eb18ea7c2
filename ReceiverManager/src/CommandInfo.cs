/*
 * Describes either one command or one command group, for display and lookup. The command
 * constructors name the entry after its enum value in upper case and derive its ID from that
 * value, optionally adding one ParameterInfo per given name. The group constructor marks the entry
 * as a group, so that Name returns a hex-prefixed group label. PayloadSize sums the parameters'
 * Value lengths, and UpdateName trims a group prefix from the command name.
 */
using QuadaLor.Core;
using System.Collections.Generic;
using System.Linq;

namespace ReceiverManager
{
    public class CommandInfo
    {
        #region Properties

        /// <summary>
        /// The value -1 means no group is set; command constructors leave it so, and GetCommandInfo
        /// uses the same value for an omitted group.
        /// </summary>
        public CommandGroupEnum GroupType { get; set; } = (CommandGroupEnum) (-1);

        public bool IsRaptorCommand { get; set; } = true;

        public bool IsDualCommand { get; set; } = true;

        public List<ParameterInfo> Parameters;

        #endregion

        #region Constructors

        public CommandInfo(CommandGroupEnum group)
        {
            CommandType = (CommandWithGroupsEnum) 0xFFFF;
            GroupType = group;
            groupName = group.ToString().ToUpper();
            isGroup = true;
            ID = GetUniqueIDFromGroupID(GroupType);
        }

        public CommandInfo(CommandWithGroupsEnum type)
        {
            CommandType = type;
            commandName = type.ToString().ToUpper();
            ID = GetUniqueIDFromCommandID(type);
        }


        public CommandInfo(CommandWithGroupsEnum type, params string[] parameterNames)
        {
            CommandType = type;
            commandName = type.ToString().ToUpper();
            ID = GetUniqueIDFromCommandID(type);

            // When names are null or empty, Parameters stays null, and PayloadSize then returns 0.
            if (parameterNames != null && parameterNames.Length > 0)
            {
                Parameters = new List<ParameterInfo>();

                foreach (var item in parameterNames)
                {
                    Parameters.Add(new ParameterInfo(item));
                }
               
            }

        }

        public int ID { get; set; }

        public int ParentID { get; set; }
    

        #endregion

        #region Fields

        private readonly string groupName;
        private readonly bool isGroup;
        private string commandName;

        #endregion

        #region Properties

        public string Name
        {
            get
            {
                // A command returns commandName, as changed by the setter; a group ignores the
                // setter and builds its label from groupName.
                if (!isGroup)
                {
                    return commandName;
                }
                return $"0x{GroupType.ToString("X").Substring(6, 2)} - {groupName}";
            }
            set
            {
                commandName = value;
            }
        }

        public CommandWithGroupsEnum CommandType { get; private set; }

        public int PayloadSize
        {
            get
            {
                if (Parameters != null)
                {
                    return Parameters.Sum(o => o.Value.Length);
                }
                else
                {
                    return 0;
                }
            }
        }

        #endregion

        #region static methods

        private static int GetUniqueIDFromCommandID(CommandWithGroupsEnum commandId)
        {
            // Sets bits 16–23 to mark a command ID: command 0x0312 gives 0xFF0312, and
            // GetCommandIdFromUniqueID masks it back to 0x0312.
            return 0xFF0000 | (int) commandId;
        }

        public static CommandWithGroupsEnum GetCommandIdFromUniqueID(int id)
        {
            return (CommandWithGroupsEnum) (id & 0xFFFF);
        }

        public static int GetUniqueIDFromGroupID(CommandGroupEnum groupId)
        {
            // Sets bits 24–27 instead, so group 0x03 gives 0xF000003; the flat list uses this
            // value as the ParentID of that group's commands.
            return 0xF000000 | (int) groupId;
        }
        #endregion

        #region Methods

        public void UpdateName(CommandGroupEnum group)
        {
            var groupType = group.ToString().ToUpper();

            // Drops the prefix and the one character after it, whatever that character is:
            // WIFI_TEST_MSG in group WIFI becomes TEST_MSG. A name no longer than the prefix plus
            // one character stays unchanged.
            if (commandName.Length > groupType.Length+1 && commandName.Substring(0, groupType.Length) == groupType)
            {
                commandName = commandName.Substring(groupType.Length+1);
            }
        }

        public override string ToString()
        {
            return base.ToString() + " - " + Name;
        }
        #endregion
    }
}
