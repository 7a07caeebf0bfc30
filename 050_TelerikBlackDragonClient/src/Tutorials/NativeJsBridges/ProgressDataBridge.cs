/*
 * Keeps tutorial progress as a map from tutorial file name to a "lesson_step" string. The map is
 * loaded once after composition from a JSON file in the local application data folder and is
 * written back whole after every change. The page reads it as JSON through GetProgressData.
 */
namespace Telerik.BlackDragon.Client.Tutorials.NativeJsBridges
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.IO;
    using Common.Helpers;
    using Logging;
    using Newtonsoft.Json;

    [Export]
    public class ProgressDataBridge : IPartImportsSatisfiedNotification
    {
        private static readonly string tutorialsProgressFilePath = Path.Combine(FileSystemConstants.LocalApplicationDataFolderPath, "vse-tutorials-progress.json");

        private IDictionary<string, string> progressJsonData;

        [Import]
        public IFileSystemHelper FileSystemHelper { get; set; }

        [Import]
        public ILogger Logger { get; set; }

        public void OnImportsSatisfied()
        {
            // The empty map stays in place when the file is missing or when reading or parsing
            // throws, so the other methods start from no progress.
            this.progressJsonData = new Dictionary<string, string>();

            try
            {
                if (this.FileSystemHelper.FileExists(tutorialsProgressFilePath))
                {
                    var data = this.FileSystemHelper.ReadFileAsText(tutorialsProgressFilePath);
                    this.progressJsonData = JsonConvert.DeserializeObject<IDictionary<string, string>>(data);
                }
            }
            catch (Exception ex)
            {
                this.Logger.LogException(ex);
            }
        }

        public string GetProgressData()
        {
            return JsonConvert.SerializeObject(this.progressJsonData);
        }

        public void SetCompletedStep(string tutorialFileName, int lessonIndex, int stepIndex)
        {
            // Any earlier value is overwritten: lesson 2, step 5 stores "2_5".
            this.progressJsonData[tutorialFileName] = string.Format("{0}_{1}", lessonIndex, stepIndex);
            this.Save();
        }

        public void AddTutorialData(string tutorialFileName)
        {
            // Add throws ArgumentException when the name is already present, and nothing is saved.
            this.progressJsonData.Add(tutorialFileName, string.Empty);
            this.Save();
        }

        public void RemoveTutorialData(string tutorialFileName)
        {
            // Removing a name that is not present changes nothing but still rewrites the file.
            this.progressJsonData.Remove(tutorialFileName);
            this.Save();
        }

        private void Save()
        {
            try
            {
                var data = JsonConvert.SerializeObject(this.progressJsonData);
                this.FileSystemHelper.WriteAllText(tutorialsProgressFilePath, data);
            }
            catch (Exception ex)
            {
                // A failed write is only logged. The in-memory map keeps the change, so the map
                // and the file can differ until a later save succeeds.
                this.Logger.LogException(ex);
            }
        }
    }
}
