/*
 * Holds one recently used project entry, with its name, directory and time of use, and turns it
 * into a tab-separated line and back.
 */
using System;

namespace Talon;

// Project used in MRU.
public class MostRecentProject
{
    public string ProjectName;
    public string ProjectDirectory;
    public DateTime UsedWhen;

    // Simple constructor
    public MostRecentProject(string name, string directory)
    {
        ProjectName = name;
        ProjectDirectory = directory;
        UsedWhen = DateTime.Now;
    }

    // Created from string.
    public MostRecentProject(string serializedData)
    {
        string[] parts = serializedData.Split('\t');

        // Any exception, such as an unparsable date, is swallowed: fields already set keep their
        // values and UsedWhen stays DateTime.MinValue. A part count other than one or three leaves
        // every field at its default.
        try
        {
            if (parts.Length == 3)
            {
                // New format
                ProjectName = parts[0];
                ProjectDirectory = parts[1];
                // Parsing uses the current culture, as does the interpolation in
                // SerializeToString, so a saved line reads back only under a compatible culture.
                UsedWhen = DateTime.Parse(parts[2]);
            }
            else if (parts.Length == 1)
            {
                // Old format
                ProjectDirectory = parts[0];
                ProjectName = RaptorData.ProjectInfo.GetProjectNameFromDirectoryName(ProjectDirectory);
                UsedWhen = DateTime.Today;
            }
        }
        catch
        {
        }
    }

    // Gets the properties needed when serializing.
    public string SerializeToString() =>
        $"{ProjectName}\t{ProjectDirectory}\t{UsedWhen}";
}
