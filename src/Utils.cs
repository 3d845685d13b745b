using System;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace Common
{
    public static class Utils
    {
        #region Text
        public static bool EmailIsValid(string email)
        {
            return !string.IsNullOrEmpty(email) && Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
        }

        /// <summary>
        /// True when the clip's file name carries AppConstants.VIDEO_VERSION (a recorded clip, shown
        /// mirrored).
        /// </summary>
        public static bool HasVideoURLVersion(string url)
        {
            return !string.IsNullOrEmpty(url) && url.Contains(AppConstants.VIDEO_VERSION);
        }

        /// <summary>
        /// The VFX animator's "random" value for a 0-5 score: 1 to 5, never 0, the idle value.
        /// </summary>
        public static int GetIndexOfScore(float score)
        {
            return Math.Clamp((int)Math.Ceiling(score), 1, 5);
        }
        #endregion

        #region Event Trigger
        /// <summary>
        /// Adds an entry for the event type that passes the event on as PointerEventData.
        /// </summary>
        public static void AddListener(EventTrigger trigger, EventTriggerType type, UnityAction<PointerEventData> action)
        {
            PointerEntry entry = new PointerEntry { eventID = type, action = action };
            entry.callback.AddListener(data => action((PointerEventData)data));
            trigger.triggers.Add(entry);
        }

        /// <summary>
        /// Takes off the entries that AddListener put on for that type and method.
        /// </summary>
        public static void RemoveListener(EventTrigger trigger, EventTriggerType type, UnityAction<PointerEventData> action)
        {
            trigger.triggers.RemoveAll(entry => entry.eventID == type && entry is PointerEntry pointerEntry && pointerEntry.action == action);
        }

        private class PointerEntry : EventTrigger.Entry
        {
            public UnityAction<PointerEventData> action;
        }
        #endregion

        #region Files
        public static bool IsFileExisting(string path)
        {
            return File.Exists(path);
        }

        /// <summary>
        /// Writes the bytes to folder + fileName + AppConstants.IMG_EXTENTION_PNG, creating the
        /// folder.
        /// </summary>
        public static void WriteTexture(string folder, string fileName, byte[] data)
        {
            Directory.CreateDirectory(folder);
            File.WriteAllBytes(folder + fileName + AppConstants.IMG_EXTENTION_PNG, data);
        }

        public static Texture2D ReadTexture(string folder, string fileName)
        {
            Texture2D texture = new Texture2D(2, 2, TextureFormat.RGB24, false);
            texture.name = fileName;
            texture.LoadImage(File.ReadAllBytes(folder + fileName + AppConstants.IMG_EXTENTION_PNG));
            return texture;
        }

        public static void RenameFile(string oldPath, string newPath)
        {
            File.Move(oldPath, newPath, true);
        }
        #endregion
    }
}
