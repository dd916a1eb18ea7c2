using QuadaLor.Core;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace RaptorData
{
  public partial class ProjectFileDataHandler : IProjectDataManager
  {
    #region public functions
    /// <summary>
    /// This function will try to delete all files which have anything to do with the selected swaths. Existing files will be deleted.
    /// A swath consists of .ord (.dat) .hd0 and .hdr + trace and time files (.t extension) + coordinate and trace file (.c extension).
    /// </summary>
    /// <param name="swathsToDelete">A list of selected swaths to delete.</param>
    /// <param name="error">A return value with the error that occurred. If no error occurred, an empty string will be returned.</param>
    /// <returns>If one or more of the files couldn't be deleted, then false will be returned. Otherwise, true will be returned</returns>
    public bool DeleteSwath(List<ISwath> swathsToDelete, out string error)
    {
      error = null;

      string fileName;
      // Each swath has its own try block. A failure stops deletion of that swath's remaining
      // files, but later swaths are still processed and their messages appended.
      foreach (SwathInfo swath in swathsToDelete.Cast<SwathInfo>())
      {
        try
        {
          //Find all data and header files containing the search string
          fileName = ConstructSwathFileName(swath.SwathNumber);

          var files = Directory.GetFiles(_project.ProjectDirectory, fileName);
          // Delete all corresponding channel files according to the selected swaths
          if (files != null && files.Length > 0)
          {
            for (int i = 0; i < files.Length; i++)
            {
              File.Delete(files[i]);
            }
          }

          fileName = ConstructFileName(FileContentTypeEnum.TraceAndTimeData, swath.SwathNumber, FilePathTypeEnum.ProjectPath);
          if (!string.IsNullOrEmpty(fileName))
          {
            File.Delete(fileName);
          }
          // The backup name is derived from the trace/time file name just built, so it must stay
          // right after it. ChangeExtension keeps a null name null, so the check below still
          // guards it.
          fileName = Path.ChangeExtension(fileName, "timebak");    // Remove any backup file if it exist
          if (!string.IsNullOrEmpty(fileName))
          {
            File.Delete(fileName);
          }

          fileName = ConstructFileName(FileContentTypeEnum.MarkerData, swath.SwathNumber, FilePathTypeEnum.ProjectPath);
          if (!string.IsNullOrEmpty(fileName))
          {
            File.Delete(fileName);
          }

          fileName = ConstructFileName(FileContentTypeEnum.GpsData, swath.SwathNumber, FilePathTypeEnum.ProjectPath);
          if (!string.IsNullOrEmpty(fileName))
          {
            File.Delete(fileName);
          }          
          

          fileName = ConstructFileName(FileContentTypeEnum.CoordinateAndTraceInfo, swath.SwathNumber, FilePathTypeEnum.ProjectPath);
          if (!string.IsNullOrEmpty(fileName))
          {
            File.Delete(fileName);
          }

          // "corbak" is derived from the coordinate file name built just above, as for the time
          // backup.
          fileName = Path.ChangeExtension(fileName, "corbak");    // Remove any backup file if it exist
          if (!string.IsNullOrEmpty(fileName))
          {
            File.Delete(fileName);
          }
          fileName = ConstructFileName(FileContentTypeEnum.ChannelOrderInfo, swath.SwathNumber, FilePathTypeEnum.ProjectPath);
          if (!string.IsNullOrEmpty(fileName))
          {
            File.Delete(fileName);
          }

          fileName = ConstructFileName(FileContentTypeEnum.TraceAndBatteryLevelData, swath.SwathNumber, FilePathTypeEnum.ProjectPath);
          if (!string.IsNullOrEmpty(fileName))
          {
            File.Delete(fileName);
          }
        }
        catch (Exception ex)
        {
          // error starts null, and += on null yields just the new message.
          error += string.Format("Swath {0}: Cannot delete all files. Error:{1}", swath.SwathNumber, ex.Message);
          _logger.WriteLog(LogLevelEnum.Error, error, ex);
        }
      }
      // The result is true only when no swath raised an exception. Missing files are not an error,
      // since File.Delete ignores a file that does not exist.
      return (string.IsNullOrEmpty(error));
    }

    /// <summary>
    /// The function shall check if the coordinate and trace information exist or not by checking the file size.
    /// </summary>
    /// <param name="swath">The number of the swath.</param>
    /// <returns>If the file exists and contain data true is returned.</returns>
    public bool DoesCoordinateAndTraceInformationExist(int swath)
    {
      var fileName = ConstructFileName(FileContentTypeEnum.CoordinateAndTraceInfo, swath, FilePathTypeEnum.ProjectPath);

      if (!string.IsNullOrEmpty(fileName) && File.Exists(fileName))
      {
        var fileInfo = new FileInfo(fileName);
        // An existing but empty file counts as absent.
        if (fileInfo != null && fileInfo.Length > 0)
        {
          return (true);
        }
      }
      return (false); ;
    }

    /// <summary>
    /// Provide an information result if the expected combined directory exists and if there are any files in the directory.
    /// </summary>
    /// <param name="combinedDirectory"></param>
    /// <returns>If the directory exists and contain files, then true is returned.</returns>
    public bool DoesCombinedDirectoryExistWithFiles(string combinedDirectory)
    {
      if (Directory.Exists(combinedDirectory))
      {
        // Only files in the directory itself count; files in subdirectories are ignored.
        var files = Directory.GetFiles(combinedDirectory);
        if (files != null && files.Length > 0)
          return (true);
      }
      return (false);
    }

    /// <summary>
    /// Get the center coordinate of the combined file
    /// </summary>
    /// <param name="combinedDirectory"></param>
    /// <returns>The center coordinate of the combined file. If the info cannot be provided, null will be returned.</returns>
    public CoordinateTraceInfo GetCenterCoordinate(string combinedDirectory)
    {
      CoordinateTraceInfo info = null;
      var centerExtension = "*.ccc";
      // Only the first .ccc file found is read.
      var centerFiles = Directory.GetFiles(combinedDirectory, centerExtension);
      if (centerFiles != null && centerFiles.Length > 0)
      {
        try
        {
          using (FileStream fs = File.Open(centerFiles[0], System.IO.FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
          {
            StreamReader sr = new StreamReader(fs); //Create reader that is configured to not close the stream at the end
            string[] values;
            while (!sr.EndOfStream)
            {
              // Lines with other than two tab-separated fields are ignored, and the last two-field
              // line wins. If its numbers do not parse, the result is null even when an earlier
              // line was valid. Latitude or Y comes first, then longitude or X.
              values = sr.ReadLine().Split('\t');
              if (values != null && values.Length == 2)
              {
                info = new CoordinateTraceInfo();
                if (!CoreService.TryConvertToDoubleFromInvariantCulture(values[0], out info.LatitudeOrY) || !CoreService.TryConvertToDoubleFromInvariantCulture(values[1], out info.LongitudeOrX))
                {
                  info = null;
                }
              }
            }
            fs.Close();
          }
        }
        catch (Exception ex)
        {
          _logger.WriteLog(LogLevelEnum.Error, string.Format("Could not read center file {0}. Error:{1}", centerFiles[0], ex.Message), ex);
        }
      }
      return (info);
    }

    /// <summary>
    /// A function to determine the size of the selected combined binary files. Only determined swaths can be selected.
    /// </summary>
    /// <param name="combinedPath"></param>
    /// <param name="swath"></param>
    /// <returns></returns>
    public long GetCombinedBinaryDataSize(string combinedPath, List<int> swaths)
    {
      long size = 0;
      if (swaths != null && swaths.Count > 0)
      {
        // CombinedDirectory points at combinedPath only while sizes are summed. The finally
        // restores the caller's value even after an exception.
        string combinePath = CombinedDirectory;
        CombinedDirectory = combinedPath;
        int swath = 0;
        try
        {
          for (int i = 0; i < swaths.Count; i++)
          {
            swath = swaths[i];
            var fileName = ConstructFileName(FileContentTypeEnum.CombinedDataFile16bit, swath, FilePathTypeEnum.CombinedDirectory);
            // Missing files add nothing. For example, swaths 1 and 3 with 1000 and 2000 bytes, and
            // swath 2 missing, give 3000.
            if (!string.IsNullOrEmpty(fileName) && File.Exists(fileName))
            {
              var fileInfo = new FileInfo(fileName);
              size += fileInfo.Length;
            }
          }
        }
        catch (Exception ex)
        {
          // After an exception, the sum of the files read before it is returned.
          _logger.WriteLog(LogLevelEnum.Error, string.Format("Cannot get binary file size for swath {0}:{1}", swath, ex.Message), ex);
        }
        finally 
        {
          CombinedDirectory = combinePath;
        }
      }
      return size;
    }
    /// <summary>
    /// Getting the version of the total station position and coordinate translation to be used when reading files
    /// In version 4 a bug prevented the x and y-coordinates to be exported with correct algorithm, and as a consequnce the translated coordinates are
    /// exported in the ordPosAndTrace-files as well.
    /// </summary>
    /// <returns></returns>
    public int GetTotalStationPositionDataVersion()
    {
      // 0 is returned when there is no project directory, no .tsp file, or no parsable $VERSION
      // entry. Only the first .tsp file is consulted.
      int version = 0;
      try
      {
        if (_project.ProjectDirectory != null && Directory.Exists(_project.ProjectDirectory))
        {
          var findFilter = "*.tsp";
          var fileNames = Directory.GetFiles(_project.ProjectDirectory, findFilter);
          if (fileNames.Length > 0)
          {
            var streamReader = new StreamReader(fileNames[0]);
            var value = Utility.ReadValue(streamReader, "$VERSION");
            if (!string.IsNullOrEmpty(value))
              int.TryParse(value, out version);
            streamReader.Close();
          }
        }
      }
      catch (Exception ex)
      {
        _logger.WriteLog(LogLevelEnum.Error, string.Format("Could not determine total station data version, which is usewd to determine coordinate orientation (left- or right-handed). Error:{0}", ex.Message), ex);
      }
      return version;
    }

    /// <summary>
    /// Returns the next usable swath number based on the existing number of ord-files
    /// </summary>
    /// <param name="error"></param>
    /// <returns></returns>
    public int GetNextSwathNumber(out string error)
    {
      error = null;
      int swathNumber = 0;
      if (string.IsNullOrEmpty(_project.Name))
      {
        error = "Project name is blank. Please provide a project name and try again!";
        // -1 signals failure, with the reason in error.
        return -1;
      }
      if (Directory.Exists(_project.ProjectDirectory))
      {
        int projectNameLength = _project.Name.Length;
        int expectedLength = _project.Name.Length + 4; //Length af Project + separator + 3 digits
        string interpret;
        string fileName;
        string[] raptorFiles = Directory.GetFiles(_project.ProjectDirectory, "*." + Constants.DataFileExtension);
        if (raptorFiles != null && raptorFiles.Length > 0)
        {
          for (int i = 0; i < raptorFiles.Length; i++)
          {
            fileName = Path.GetFileNameWithoutExtension(raptorFiles[i]);
            // Names shorter than the project name plus separator and three digits are skipped,
            // which also keeps the Substring below in range.
            if (fileName.Length >= expectedLength)  // We may not have a matching file format
            {              
              // Example: project "Site" gives expectedLength 8, and "Site_007" yields the three
              // characters "007", so swath 7 is found.
              interpret = fileName.Substring(projectNameLength + 1, 3);
              // Is this a valid swath? Project_NNNN should be 12 digits in the ord-file
              if (!Char.IsDigit(fileName[projectNameLength]))
              {
                // More than 4 digits shall not be allowed and the the expected delimiter must exist
                if ((fileName.Length <= expectedLength || !Char.IsDigit(fileName[expectedLength])))
                {
                  // Reaching here means the separator is not a digit and any character after the
                  // three digits is not a digit either. So "Site_0071" is ignored while "Site_007"
                  // counts.
                  int swathNo;
                  if (int.TryParse(interpret, out swathNo))
                  {
                    if (swathNo >= swathNumber)
                    {
                      // The result is one past the highest number found, so gaps are never reused:
                      // Site_001 and Site_004 give 5.
                      swathNumber = swathNo + 1;
                    }
                  }
                }
              }
            }
          }
        }
        //Getting here means no valid swathfile found
        if (swathNumber == 0)
          swathNumber = 1;
      }
      else
      {
        error = "The project directory doesn't exist:" + _project.ProjectDirectory;
        return -1;
      }

      return swathNumber;
    }


    /// <summary>
    /// Get a swath from a specified swath number.
    /// </summary>
    /// <param name="swathNumber">The number of the swath</param>
    /// <param name="error">A containter for any error that occurred</param>
    /// <returns>If the operation was successful, a swath will be returned. Otherwise a null will be returned.</returns>
    public SwathInfo GetSwathInfo(int swathNumber, out string error)
    {
      error = null;
      SwathInfo swath = null;
      if (string.IsNullOrEmpty(_project.Name))
      {
        error = "Project name is blank. Please provide a project name and try again!";
      }
      else if (Directory.Exists(_project.ProjectDirectory))
      {
        // Swath length is taken from the channel 1 header only.
        string fileName = ConstructSwathFileName(swathNumber, 1);
        fileName = Path.Combine(_project.ProjectDirectory, fileName) + "." + Constants.HeaderFileExtension;
        var hdr = ReadHeaderFile(fileName, true, out error);
        if (hdr != null)
        {
          try
          {
            swath = new SwathInfo(swathNumber);

            // The trigger type decides the unit of LengthOfSwath. Any other trigger type leaves it
            // unset.
            switch (Project.TriggerSourceType)
            {
              case TriggerSourceEnum.Distance:
                {
                  swath.LengthOfSwath = hdr.SwathLength; //The end value holds the max length for distance triggered data.
                  break;
                }
              case TriggerSourceEnum.Time:
                {
                  // Example: an interval of 0.05 with 2000 as last trace number gives 100, in the
                  // interval's time unit.
                  swath.LengthOfSwath = Project.TriggerIntervalTime * hdr.LastTraceNumber;   // LastTraceNumbers holds the max number of traces for time triggered data.
                  break;
                }
              case TriggerSourceEnum.Manual:
                {
                  swath.LengthOfSwath = hdr.LastTraceNumber;   // LastTraceNumbers holds the max number of traces for manually triggered data.
                  break;
                }
            }

            // No determine size of all files in the swath by adding the individual file size together
            // Find all data and header files and any backup file if existing too
            fileName = string.Format("{0}_{1:000}*.*", _project.Name, swathNumber);
            // {1:000} pads to three digits, so swath 7 gives "Site_007*.*". The trailing wildcard
            // also matches every channel and backup file, so DataSize covers them all.
            var files = Directory.GetFiles(_project.ProjectDirectory, fileName);
            if (files != null && files.Length > 0)
            {
              FileInfo info;
              foreach (var file in files)
              {
                info = new FileInfo(file);
                swath.DataSize += info.Length;
              }
            }
          }
          catch (Exception ex)
          {
            error = string.Format("Error during retrieval of swath info for swath {0}:{1}", swathNumber, ex.Message);
            _logger.WriteLog(LogLevelEnum.Error, error, ex);
          }
        }
      }
      // Any error, including one from reading the header, returns null.
      if (string.IsNullOrEmpty(error))
      {
        return (swath);
      }
      return (null);
    }

    /// <summary>
    /// A function to get all swaths or a selected swath.
    /// </summary>
    /// <param name="swathNumber">If the value is zero, all swaths will be returned. Otherwise any valid swath number</param>
    /// <param name="readSwathInfo">If true the swath details (and total station information) will be read as well</param>
    /// <returns></returns>
    public List<SwathInfo> GetSwaths(int swathNumber, bool readSwathInfo = false)
    {
      // swaths stays null when the name is blank or the directory is missing, and is an empty list
      // when no .ord file matches. Errors are only logged, never returned, and after an exception
      // the swaths found so far are returned.
      List<SwathInfo> swaths = null;
      string error = null;
      try
      {
        if (string.IsNullOrEmpty(_project.Name))
        {
          error = "Project name is blank. Please provide a project name and try again!";
        }
        else if (!string.IsNullOrEmpty(_project.ProjectDirectory) && Directory.Exists(_project.ProjectDirectory))
        {
          int projectNameLength = _project.Name.Length;
          int expectedLength = _project.Name.Length + 4; //Length af Project + separator + 3 digits
          string fileName, interpret, fileNameOnly;
          //Now only look for swaths based on ord files
          var files = Directory.GetFiles(_project.ProjectDirectory, "*.ord");
          if (files != null)
          {
            swaths = new List<SwathInfo>();
            SwathInfo swath;
            for (int i = 0; i < files.Length; i++)
            {
              fileNameOnly = Path.GetFileNameWithoutExtension(files[i]);
              if (fileNameOnly.Length >= expectedLength)
              {
                string strSwathNo = null;
                // Everything after the project name and separator must parse as an integer, so
                // "Site_012" gives 12. A name such as "Site_012_A" does not parse and is skipped.
                interpret = fileNameOnly.Substring(projectNameLength + 1, fileNameOnly.Length - (projectNameLength + 1));   // Remove project name from start and get new start
                int swathNo;
                if (int.TryParse(interpret, out swathNo))
                {
                  if ((swathNumber <= 0) || (swathNumber == swathNo))
                  {
                    // We will only read a swath if not just swath info but swath details as well are required
                    if (readSwathInfo)
                    {
                      swath = GetSwathInfo(swathNo, out strSwathNo);
                      
                      if(string.IsNullOrEmpty(strSwathNo) && _project.PositioningSystem == PositioningSystemEnum.TotalStation)
                      {
                        // The total station link is checked only when the swath header was read.
                        // TotalStationSetupIndex is set only when that check reports no error.
                        OpenCoordinateAndTraceInfo(swathNo, out var tsIndex, out strSwathNo, true);   // Test if connection between total station and swath file is correct
                        if(string.IsNullOrEmpty(strSwathNo))
                        {
                          swath.TotalStationSetupIndex = tsIndex;
                        }
                      }
                    }
                    else
                    {
                      swath = new SwathInfo(swathNo);                      
                    }
                    if (swath != null)
                    {
                      swaths.Add(swath);
                    }
                  }
                }
                // Per-swath errors are gathered and logged once at the end. A swath whose header
                // failed is left out, while one that failed only the total station check is still
                // listed.
                if (!string.IsNullOrEmpty(strSwathNo))
                {
                  error += "Swath " + interpret + ": " + strSwathNo + "\n";
                }
              }
              // A swathNumber of exactly 0 stops the scan after the first swath is added, so only
              // one swath is returned. A negative number collects every matching swath.
              if (swathNumber == 0 && swaths.Count == 1)
                break;
            }
          }
        }
        else
        {
          error = "The project directory doesn't exist:" + _project.ProjectDirectory;
        }
      }
      catch (Exception ex)
      {
        _logger.WriteLog(LogLevelEnum.Error, "Get swath error: " + ex.Message, ex);
      }
      if (!string.IsNullOrEmpty(error))
      {
        _logger.WriteLog(LogLevelEnum.Info, "Get swath list error:" + error, null);
      }
      return (swaths);
    }

    /// <summary>
    /// This function will provide a channel for a swath, which can be used for getting further information about the uses GPR bandwidth settings .
    /// This may be usefull for calculations of speed and distance.
    /// </summary>
    /// <param name="swathNumber">The number of the swath to open.</param>
    /// <param name="channelIndex">The zero based index of the channel.</param>
    /// <returns>The ChannelData of the channel, or null if the header could not be read.</returns>
    public ChannelData GetChannelDataForSwath(int swathNumber, int channelIndex)
    {
      // channelIndex is zero-based while file names number channels from 1, so index 0 reads the
      // channel 1 header.
      var fileName = ConstructSwathFileName(swathNumber, channelIndex + 1);
      fileName = Path.Combine(Project.ProjectDirectory, fileName);
      fileName = fileName + "." + Constants.HeaderFileExtension;
      var hdr = ReadHeaderFile(fileName, true, out string error);
      if(hdr != null)
        return hdr.ChannelData;
      // null is returned when the header cannot be read, and the read error is discarded.
      return null;
    }

    public List<ChannelData> OpenSwath(int swathNumber, out double positionPoleHeight, out string error)
    {
      error = null;
      positionPoleHeight = 0;    // No position pole yet. (No specific return value)
      List<ChannelData> channelDataList = null;
      int channelIndex = 1;
      string headerFileName = null;
      try
      {
        ChannelHeaderData channelData = new ChannelHeaderData();
        string fileName = ConstructSwathFileName(swathNumber, channelIndex);
        headerFileName = Path.Combine(_project.ProjectDirectory, fileName) + "." + Constants.HeaderFileExtension;

        // positionPoleHeight is set by the header reading. The channel 1 header name built above
        // is used only in the error message.
        var result = CreateChannelDataFromHeaderInformation(swathNumber, out positionPoleHeight);
        if (result.IsSuccess)
        {
          if (result.ReturnValue != null)
          {
            // Null entries are dropped, so the list may hold fewer items than there are channels.
            channelDataList = result.ReturnValue.Where(o => o != null).Select(o => o.ChannelData).ToList();
          }
          // The project's markers are replaced only on success. If there is no marker file, they
          // become null.
          _project.Markers = ReadMarkers(swathNumber);
        }
        else
        {
          error = result.Error;
        }
      }
      catch (Exception ex)
      {
        error = string.Format("Could not open swath file {0} for reading. Error:{1}", headerFileName, ex.Message);
        _logger.WriteLog(LogLevelEnum.Error, error, ex);
      }
      if (!string.IsNullOrEmpty(error))
      {
        return null;
      }
      return (channelDataList);
    }
    /// <summary>
    /// This function shall read the coordinate and trace information files according to a swath number.
    /// The function will return a list of coordinate and trace information objects
    /// if the operation is successful. Otherwise an error message and null will be returned.
    /// </summary>
    /// <param name="swathNumber">The number of the swath to be read.</param>
    /// <param name="error">The error that occurred during reading of the info. If error occurred a null value is returned.</param>
    /// bool readOnlyHeaderInformation - test and search for match of total station positon with swath (Optimization when reading all '.ord' files)
    /// bool performReconstructionOnOldVersions - recreate a coordinate and trace file without version information before reading it
    /// <returns>A list of coordinate and trace information objects.</returns>
    public List<CoordinateTraceInfo> OpenCoordinateAndTraceInfo(int swathNumber, out int totalStationPositionIndex, out string error, bool readOnlyHeaderInformation = false, bool performReconstructionOnOldVersions = true)
    {
      error = null;
      List<CoordinateTraceInfo> coordinates = null;
      totalStationPositionIndex = 0;
      string fileName = "";
      try
      {
        CoordinateTraceInfo info = null;
        // Positioning systems other than TotalStation and GpsStd match no case and return null
        // with no error.
        switch (_project.PositioningSystem)
        {
          // Total station data is read and parsed entirely by Utility. readOnlyHeaderInformation
          // is passed through so a caller can check just the station link and its index.
          case PositioningSystemEnum.TotalStation:
            {
              fileName = ConstructFileName(FileContentTypeEnum.CoordinateAndTraceInfo, swathNumber, FilePathTypeEnum.ProjectPath);
              if (!string.IsNullOrEmpty(fileName))
              {
                coordinates = Utility.ReadTotalStationCoordinateAndTraceFile(fileName, _project.UnitSystemForTotalStation, readOnlyHeaderInformation, out error, out totalStationPositionIndex);
              }

              break;
            }

          case PositioningSystemEnum.GpsStd:
            {
              // Get the file to extract coordinate and trace info from
              fileName = ConstructFileName(FileContentTypeEnum.CoordinateAndTraceInfo, swathNumber, FilePathTypeEnum.ProjectPath);
              if (!string.IsNullOrEmpty(fileName))
              {
                // If the file doesn't exist, try to create it
                if (!File.Exists(fileName) && CreateCoordinateAndTraceInformation(swathNumber, out error) != SuccessEnum.Completed)
                {
                  // If the rebuild does not complete, error is set here. Reading below still runs
                  // when a file exists, but the result is then null.
                  error = string.Format("File for coordinate/trace info doesn't exist! File name:{0}", fileName);
                }
                if (File.Exists(fileName)) // Check if the file exist
                {
                  coordinates = new List<CoordinateTraceInfo>();
                  int rowCount = 1;
                  int errorCount = 0;
                  using (FileStream fs = File.Open(fileName, System.IO.FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                  {
                    string line, value;
                    string[] values;
                    int tmpInt = 1;
                    int version = 0;

                    StreamReader sr = new StreamReader(fs); //Create reader that is configured to not close the stream at the end
                    // A versioned file starts with its version. Otherwise start reading from the beginning again
                    if (!sr.EndOfStream)
                    {
                      line = sr.ReadLine();
                      if (line != null && !int.TryParse(Utility.ReadValue(line, "VERSION"), out version))
                      {
                        version = 0;
                        // Rewinding the stream alone is not enough, because the StreamReader has
                        // already buffered ahead. Its buffer is discarded too, so the unversioned
                        // first line is read again as data.
                        fs.Position = 0;
                        sr.DiscardBufferedData();
                      }
                    }
                    if (performReconstructionOnOldVersions && version == 0)
                    {
                      _logger.WriteLog(LogLevelEnum.Info, "Coordinate and trace file shall be recreated!", null);
                      // The read handle is closed before the file is rebuilt. The break below
                      // leaves the switch, and the coordinates returned are those of the recursive
                      // read.
                      fs.Close();
                      if (CreateCoordinateAndTraceInformation(swathNumber, out error) != SuccessEnum.Failed)
                      {
                        // The recursive call passes false for reconstruction, so a rebuilt file
                        // that still has no version is read as it is instead of being rebuilt
                        // again without end.
                        coordinates = OpenCoordinateAndTraceInfo(swathNumber, out totalStationPositionIndex, out error, readOnlyHeaderInformation, false);
                      }
                      break;
                    }
                    string timeFormat = null;
                    // Reading stops once errorCount reaches 10, and rows with a field count other
                    // than 10 or 14 count towards that limit. Fields used are 0 trace, 1 date, 2
                    // time, 3 latitude, 4 N/S, 5 longitude, 6 E/W, 7 altitude and 9 GPS fix; field
                    // 8 and fields 10 to 13 are not read here.
                    for (; !sr.EndOfStream && errorCount < 10; rowCount++)
                    {
                      line = sr.ReadLine();
                      values = line.Split('\t');
                      if (values != null)
                      {
                        //Can only be 10-fields or 14-fields. The 14-fields is for high precision
                        if (values.Length == 10 || values.Length == 14)
                        {
                          if (!DateTime.TryParseExact(values[1], "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime date))
                          {
                            error += string.Format("Cannot read date value at row {0}! Read value:{1}\n", rowCount, values[1]);
                          }
                          else
                          {
                            info = new CoordinateTraceInfo()
                            {
                              TraceNumber = Convert.ToUInt32(values[0]),
                              DateAndTime = date,
                            };
                          }
                          if (info != null)
                          {
                            // The time format is given by the length of the first time value
                            if (timeFormat == null)
                            {
                              // The time format follows the length of the first row's time field.
                              // For example, "12:30:45" (8 characters) gives "HH:mm:ss" and
                              // "12:30:45:12" (11) gives "HH:mm:ss:FF". Later rows are parsed with
                              // that same format, and a first field longer than 15 characters
                              // throws into the catch below.
                              timeFormat = "HH:mm:ss:FFFFFF".Substring(0, values[2].Length);
                            }
                            // Parsing can be done as these values have a fixed format
                            if (!DateTime.TryParseExact(values[2],
                              timeFormat,
                              CultureInfo.InvariantCulture,
                              DateTimeStyles.None,
                              out DateTime dateTime))
                            {
                              error += string.Format("Cannot read time value at row {0}! Read value:{1}\n", rowCount, values[2]);
                            }
                            info.DateAndTime = info.DateAndTime.Add(dateTime.TimeOfDay);


                            if (!CoreService.TryConvertToDoubleFromInvariantCulture(values[3], out info.LatitudeOrY))
                            {
                              errorCount++;
                              error += string.Format("Cannot convert latitude field value '{0}' in row {1}", values[3], rowCount);
                            }
                            // Hemisphere letters set the sign: "S" negates latitude here and "W"
                            // negates longitude below. Any other letter leaves the value positive.
                            if (values[4] == "S")
                            {
                              info.LatitudeOrY = -info.LatitudeOrY;
                            }
                            if (!CoreService.TryConvertToDoubleFromInvariantCulture(values[5], out info.LongitudeOrX))
                            {
                              errorCount++;
                              error += string.Format("Cannot convert longitude field value '{0}' in row {1}", values[5], rowCount);
                            }
                            if (values[6] == "W")
                            {
                              info.LongitudeOrX = -info.LongitudeOrX;
                            }
                            if (!CoreService.TryConvertToDoubleFromInvariantCulture(values[7], out info.AltitudeOrZ))
                            {
                              errorCount++;
                              error += string.Format("Cannot convert altitude field value '{0}' in row {1}", values[7], rowCount);
                            }
                            if (!int.TryParse(values[9], out tmpInt))
                            {
                              errorCount++;
                              error += string.Format("Cannot convert GPS fix field value '{0}' in row {1}", values[9], rowCount);
                            }
                            else
                            {
                              // The byte cast keeps only the low 8 bits, so 258 becomes 2 and -1
                              // becomes 255.
                              info.GpsFix = (int)(byte)tmpInt;
                            }
                            coordinates.Add(info);
                          }
                          continue;
                        }
                      }
                      _logger.WriteLog(LogLevelEnum.Warn, string.Format("Coordinate and trace file warning. Line # {0} containsed {1} fields. Expected count:{2}", rowCount, values == null ? 0 : values.Length, "10 or 14"), null);
                      errorCount++;
                    }
                    fs.Close();
                  }
                }
              }
              else
              {
                _logger.WriteLog(LogLevelEnum.Error, string.Format("File for coordinate/trace info has an empty name!"), null);
              }

              break;
            }

        }
      }
      catch (Exception ex)
      {
        error = string.Format("Could not open coordinate and trace file for swath {0} for reading. File:{1}.\nError:{2}", swathNumber, fileName, ex.Message);
        _logger.WriteLog(LogLevelEnum.Error, error, ex);
      }
      // Any text in error makes the whole result null, even though the rows were parsed. That text
      // can come from a single bad row or from a failed rebuild.
      if (!string.IsNullOrEmpty(error))
      {
        return (null);
      }
      return (coordinates);
    }


    /// <summary>
    /// This function will open up the trace and time file for the selected swath.
    /// The function will return a list of trace and time information
    /// if the operation is successful. Otherwise a null will be returned and set the error to the corresponding error that
    /// has occurred.
    /// </summary>
    /// <param name="swathNumber">The number of the swath to be read.</param>
    /// <param name="error">The error if any occurred</param>
    /// <returns>A list of trace and time information</returns>
    public List<TraceTimeInfo> OpenTraceAndTimeData(int swathNumber, out string error)
    {
      error = null;
      List<TraceTimeInfo> traceTimeInfoList = null;
      try
      {
        string fileName = ConstructFileName(FileContentTypeEnum.TraceAndTimeData, swathNumber, FilePathTypeEnum.ProjectPath);
        if (!string.IsNullOrEmpty(fileName))
        {
          // Check if the file exists
          if (!File.Exists(fileName))
          {
            error = string.Format("File for trace and time info info doesn't exist! File name:{0}", fileName);
          }
          else
          {
            traceTimeInfoList = new List<TraceTimeInfo>();
            int lineNo = 1;
            int errorCount = 0;
            // Open file for reading
            using (FileStream fs = File.Open(fileName, System.IO.FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
              string line;
              string[] values;
              StreamReader sr = new StreamReader(fs);
              // Reading stops once errorCount reaches 10, but only the first 5 bad rows are
              // described in error. Lines with a field count other than 3 are logged and do not
              // count.
              while (!sr.EndOfStream && errorCount < 10)
              {
                line = sr.ReadLine();
                // Expecting 3 values per line
                values = line.Split('\t');
                if (values != null && values.Length == 3)
                {
                  // Get each value, convert to state and update state structure
                  if (uint.TryParse(values[0], out uint traceNumber) &&
                    DateTime.TryParseExact(values[1], "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime date) &&
                    DateTime.TryParseExact(values[2], "HH:mm:ss:FFFFFF", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime time))
                  {
                    // If the extended format, milli seconds not only but also up to micro seconds are expected
                    if (values[2].Length > 12)
                    {
                      //To get correct value, the milliseconds field shall be truncated
                      time = time.AddMilliseconds(-time.Millisecond);
                      int fraction;
                      var fractionString = values[2];
                      //Get the last 6 values (and disregard the leading 0's
                      if (int.TryParse(fractionString.Substring(9, fractionString.Length - 9), out fraction))
                      {
                        time = time.AddMilliseconds(fraction);
                      }
                    }
                    //To avoid trace numbers to occur more then once during one sample period in the interpreted times, 
                    //the date and time info (of day) are combined
                    date = date.AddMilliseconds(time.TimeOfDay.TotalMilliseconds);
                    traceTimeInfoList.Add(new TraceTimeInfo() { Time = date, TraceNumber = traceNumber });
                  }
                  else
                  {
                    if (errorCount++ < 5)    // Only log the fist 5 errors!
                    {
                      error += string.Format("Swath {0}: Trace and time info file: Could not interpret data at row {1}. Read data:{2}\n", swathNumber, lineNo, line);
                    }
                  }
                }
                else
                {
                  _logger.WriteLog(LogLevelEnum.Warn, string.Format("Swath {0}: trace and time file warning. Line # {1} containsed {2} fields. Expected count:{3}", swathNumber, lineNo, values == null ? 0 : values.Length, "3"), null);
                }
                lineNo++;
              }
              fs.Close();
            }
          }
        }
        else
        {
          _logger.WriteLog(LogLevelEnum.Warn, "File for trace and time info has amoty name", null);
        }
      }
      catch (Exception ex)
      {
        error += string.Format("Could not read trace and time file for swath {0}:{1}", swathNumber, ex.Message);
        _logger.WriteLog(LogLevelEnum.Error, string.Format("Error during reading of trace and time file for swath {0}:{1}", swathNumber, ex.Message), ex);
      }
      // The list is returned even when error is set, so callers must check both. It is null with
      // an error when the file is missing, null without one when the name is empty, and partial
      // after an exception.
      return (traceTimeInfoList);
    }

    /// <summary>
    /// The sole purpose of this function is to manually trigger functions which otherwise shall not be possible in the code.
    /// It is (mostly) used for verifying producution data of combined 16-bit files.
    /// </summary>
    /// <param name="function">0 - change the byte size of the channel file sizes according to last trace number in channel files.</param>
    public void PerformTestFunction(int function)
    {
      // -1 selects every swath, while 0 would stop after the first.
      var swathList = GetSwaths(-1, false);
      if (swathList != null && swathList.Count > 0)
      {
        string fileName;
        string fullFileName;
        ChannelHeaderData channelData;
        foreach (var swath in swathList)
        {
          fileName = ConstructSwathFileName(swath.SwathNumber, 1);
          fullFileName = Path.Combine(_project.ProjectDirectory, fileName + "." + Constants.HeaderFileExtension);
          channelData = ReadHeaderFile(fullFileName, false, out var error);

          // The channel count comes from the channel 1 header, and channels without a header file
          // are skipped.
          var noOfChannels = channelData.ChannelCount;
          for (int i = 0; i < noOfChannels; i++)
          {
            fileName = ConstructSwathFileName(swath.SwathNumber, (i + 1));
            fullFileName = Path.Combine(_project.ProjectDirectory, fileName + "." + Constants.HeaderFileExtension);
            if (File.Exists(fullFileName))
            {
              channelData = ReadHeaderFile(fullFileName, false, out error);
              fullFileName = Path.Combine(_project.ProjectDirectory, fileName + "." + Constants.DataFileExtension);
              var fileInfo = new FileInfo(fullFileName);
              // Example: 1000 traces of 16 bit with 512 samples give 1000 * 16 / 8 * 512 =
              // 1,024,000 bytes. The arithmetic is integer and evaluated left to right.
              var calcFileSize = (channelData.ChannelData.LastTracesNumber * channelData.ChannelData.BitMode / 8) * channelData.ChannelData.Samples;

              // Files are only ever shortened, never extended, and bytes past the computed size
              // are lost.
              if (fileInfo.Length > calcFileSize)
              {
                using (var fileStream = new FileStream(fullFileName, FileMode.Open, FileAccess.Write))
                {
                  fileStream.SetLength(calcFileSize);
                }
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Prepare/create the combined directory and the initial temporary files if the directory does not exist.
    /// </summary>
    /// <param name="swath">The number of the swath to prepare combined storage for</param>
    /// <param name="error">The error</param>
    /// <returns>Returns a not successful value if the directory or files cannot be created (in which case error message will contain a description).
    /// If a successfil operation was performed, 0 is returned.
    /// </returns>
    public SuccessEnum PrepareCombinedDataStorage(int swath, out string error)
    {
      SuccessEnum success = SuccessEnum.Completed;
      error = null;
      try
      {
        // Check if new directory contain
        var fileName = ConstructFileName(FileContentTypeEnum.CombinedPosition, 10, FilePathTypeEnum.CombinedDirectory);
        // The length check runs before anything is created, so a path that is too long leaves no
        // directory behind.
        if (fileName.Length > 256)
        {
          error = string.Format("The combined files will have a total path which exceed 256 characters. Put the project in a shorter path and try again!");
          return (SuccessEnum.Failed);
        }
        // Create until files are ready
        if (!Directory.Exists(CombinedDirectory))
        {
          Directory.CreateDirectory(CombinedDirectory);
        }

        // A GUID name cannot clash with an existing file, and the probe file is deleted right
        // away.
        var path = Path.Combine(CombinedDirectory, Guid.NewGuid().ToString() + ".tmp");

        // Check write access
        try
        {
          using (File.Create(path)) { }
          File.Delete(path);

          // To ensure that the utm zone used is up-to-date removed the file!
          fileName = ConstructFileName(FileContentTypeEnum.UtmZone, swath, FilePathTypeEnum.CombinedDirectory);
          if (!String.IsNullOrEmpty(fileName) && File.Exists(fileName))
          {
            File.Delete(fileName);
          }

        }
        catch (Exception ex)
        {
          // Write acces failed.
          success = SuccessEnum.Failed;
          // This inner failure is returned but not logged, unlike the outer catch.
          error = string.Format("A file cannot be created in the combined directory {0}. Error during file creation:{1}", CombinedDirectory, ex.Message);
        }

      }
      catch (Exception ex)
      {
        success = SuccessEnum.Failed;
        error = string.Format("Error during combined data creation:{0}. Directory:{1}", ex.Message, CombinedDirectory);
        _logger.WriteLog(LogLevelEnum.Error, error, ex);
      }
      // Completed is returned only when no error text was set.
      if (!string.IsNullOrEmpty(error) && success == SuccessEnum.Completed)
      {
        success = SuccessEnum.Failed;
      }
      return (success);
    }

    /// <summary>
    /// This function will read the marker file (if it exist) for the selected swath.The file is in the format of X\TDate\TType
    /// </summary>
    /// <param name="swath"></param>
    /// <returns>Null if no marker info, or if an error occurred.</returns>
    public List<MarkerInfo> ReadMarkers(int swath)
    {
      List<MarkerInfo> list = null;
      var fileName = ConstructFileName(FileContentTypeEnum.MarkerData, swath, FilePathTypeEnum.ProjectPath);
      if (!string.IsNullOrEmpty(fileName) && File.Exists(fileName))
      {
        int version = 100;
        char[] spacetab = { ' ', '\t' };
        try
        {
          using (FileStream fs = File.Open(fileName, System.IO.FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
          {
            string fileContent = new StreamReader(fs).ReadToEnd();
            // An empty file returns null, the same as a missing file. A file without any valid
            // line returns an empty list.
            if (!string.IsNullOrEmpty(fileContent))
            {
              String[] lines = fileContent.Split(new char[] { '\n' });
              list = new List<MarkerInfo>();

              if (version == 100)
              {
                string[] values;
                MarkerInfo info;
                for (int i = 0; i < lines.Length; i++)
                {
                  values = lines[i].Split(spacetab, StringSplitOptions.RemoveEmptyEntries);
                  // Each line needs exactly three numbers separated by spaces or tabs: trace
                  // (uint), marker ID (ushort) and type (byte). Other lines, including those with
                  // out-of-range values, are skipped silently. A trailing carriage return from
                  // CRLF endings is accepted, since integer parsing allows trailing white space.
                  if (values.Length == 3 && uint.TryParse(values[0], out uint trace) && byte.TryParse(values[2], out byte type) && ushort.TryParse(values[1], out ushort markerID))
                  {
                    info = new MarkerInfo(trace) { Type = type, MarkerID = markerID };
                    list.Add(info);
                  }
                }
              }
            }
            fs.Close();
          }
        }
        catch (Exception ex)
        {
          _logger.WriteLog(LogLevelEnum.Error, string.Format("Could not read marker file {0}:{1}", fileName, ex.Message), ex);
        }
      }
      return (list);
    }

    #endregion
  }
}
