using System.IO;
using UnityEngine;
using UnityEngine.UI;

namespace BubbleShooter
{
    /// <summary>
    /// Level files: directory + level + extra + ".json". The builder shows its messages in
    /// MessegeDisplayText.
    /// </summary>
    public class SaveAndReadFromFile : MonoBehaviour
    {
        public static SaveAndReadFromFile instance;
        public Text MessegeDisplayText;

        void Awake()
        {
            instance = this;
        }

        /// <summary>
        /// The text "null" when there is no such file.
        /// </summary>
        public static string ReadFile(int level, string directory, string extra)
        {
            string path = directory + level + extra + ".json";
            return File.Exists(path) ? File.ReadAllText(path) : "null";
        }

        public void WritingToFile(string fileName, string content, string directory, string extra)
        {
            Directory.CreateDirectory(directory);
            File.WriteAllText(directory + fileName + extra + ".json", content);
        }
    }
}
