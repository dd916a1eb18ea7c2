/*
 * Holds one entry of a recent-projects list, made up of the project name, its directory and when
 * it was last used, and converts it to and from a single tab-separated line.
 */
using RaptorData;
using System;

namespace Talon
{
    public class MostRecentProject
    {
        #region Fields
        public string ProjectName;
        public string ProjectDirectory;
        public DateTime UsedWhen;
        #endregion

        #region Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name"></param>
        /// <param name="directory"></param>
        public MostRecentProject(string name, string directory)
        {
            // set parameters
            ProjectName = name;
            ProjectDirectory = directory;
            // A newly created entry is stamped with the current local time.
            UsedWhen = DateTime.Now;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="serializedData"></param>
        public MostRecentProject(string serializedData)
        {
            // Fields are separated by tab characters; SerializeToString writes exactly three, so
            // name and directory must not contain tabs.
            string[] MostRecentProjectSliced = serializedData.Split(new char[] { '\x09' });
            try
            {
                // Any field count other than three or one leaves every field at its default (null
                // strings, DateTime.MinValue).
                if (MostRecentProjectSliced.Length == 3)
                {
                    ProjectName = MostRecentProjectSliced[0];
                    ProjectDirectory = MostRecentProjectSliced[1];
                    // Parsing uses the current culture, which matches how SerializeToString
                    // formats UsedWhen; if Parse throws, the empty catch keeps the name and
                    // directory already set and UsedWhen stays DateTime.MinValue.
                    UsedWhen = DateTime.Parse(MostRecentProjectSliced[2]);
                }
                else if (MostRecentProjectSliced.Length == 1)
                {
                    // probably this a project saved with old settings format
                    ProjectDirectory = MostRecentProjectSliced[0];
                    ProjectName = ProjectInfo.GetProjectNameFromDirectoryName(ProjectDirectory);
                    // A single field is read as a bare directory, so the name comes from the
                    // directory name and the entry is dated at midnight today.
                    UsedWhen = DateTime.Today;
                }
            }
            catch
            {
            }
        }
        #endregion

        #region Methods
        public string SerializeToString()
        {
            // The date goes through the default DateTime string form of the current culture, which
            // the parsing constructor reads back.
            return $"{ProjectName}\x09{ProjectDirectory}\x09{UsedWhen}";
        }
        #endregion

    }
}
