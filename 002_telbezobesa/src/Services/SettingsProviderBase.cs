/*
 * Keeps a settings object of type T in a JSON file named by the settings id. The file's path is
 * looked up once among fixed candidate directories and cached. If no file exists, defaults are
 * written to the first candidate that accepts them. Reads never return null: a missing, empty,
 * null or unparsable file yields a new T.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;

namespace telbezo.besa.Services
{
    public class SettingsProviderBase<T> where T : new()
    {
        /// <summary>
        /// Cached after the first successful lookup and never rechecked, so a file that appears
        /// later in an earlier candidate directory is ignored.
        /// </summary>
        private string _path;
        private readonly string _settingsID;

        public SettingsProviderBase(string settingsID)
        {
            _settingsID = settingsID;
        }

        protected void SetSettings(T settings)
        {
            SetSettings(settings, GetPath());
        }

        protected T GetSettings()
        {
            return GetSettings(GetPath());
        }

        /// <summary>
        /// saves settings in settingsfile (json)
        /// </summary>
        /// <param name="settings"></param>
        private void SetSettings(T settings, string path)
        {
            var ser = JsonConvert.SerializeObject(settings, Formatting.Indented);
            File.WriteAllText(path, ser);
        }

        /// <summary>
        /// loads the settings from settingsfile
        /// </summary>
        /// <returns></returns>
        private T GetSettings(string path)
        {
            // default-settings outside try-catch...
            T retVal = default(T);
            if (File.Exists(path))
            {
                // ReadAllText sits outside the try, so an I/O error here propagates; only parse
                // errors are caught.
                var text = File.ReadAllText(path);
                if (!string.IsNullOrEmpty(text))
                {
                    try
                    {
                        retVal = JsonConvert.DeserializeObject<T>(text);
                    }
                    catch (Exception ex)
                    {
                        // After a parse error the defaults are returned, and the next SetSettings
                        // overwrites the unparsable file with them plus the change.
                        Serilog.Log.Error(ex, "Einstellungen in " + path + " konnten nicht gelesen werden.");
                    }
                }
            }
            // Covers a JSON text of null, which deserializes to null.
            if (retVal == null)
            {
                retVal = new T();
            }

            return retVal;
        }

        private string GetPath()
        {
            if(string.IsNullOrEmpty(_path))
            { 
                foreach(var dir in GetDirectoryCandidates().Select(x => Path.Combine(x, _settingsID)))
                { 
                    if(File.Exists(dir))
                    {
                        _path = dir;
                        break;
                    }
                }
            }
            
            if(string.IsNullOrEmpty(_path))
            { 
                // This second pass writes a default file to each candidate in turn. WriteAllText
                // fails where the directory does not exist, so the telbezo folders are used only
                // if present. If every write fails the path stays null: the lookup reruns on every
                // call, reads return defaults and writes throw.
                foreach (var dir in GetDirectoryCandidates().Select(x => Path.Combine(x, _settingsID)))
                { 
                    try
                    {
                        SetSettings(new T(), dir);
                        _path = dir;
                        break;
                    }
                    catch
                    {
                        _path = null;
                    }
                }
            }
            return _path;
        }

        private IEnumerable<string> GetDirectoryCandidates() 
        {
            // Search order: the assembly's directory, its parent, then a telbezo folder under
            // common and under per-user application data.
            yield return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            yield return Directory.GetParent(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location))
                                  .FullName;
            yield return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "telbezo");
            yield return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "telbezo");
        }


    }
}
