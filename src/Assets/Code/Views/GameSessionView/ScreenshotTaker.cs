/*
 * Saves a PNG screenshot to a ScreenShots folder under persistent data when the P cheat key is
 * pressed, creating the folder first and naming each file by its UTC file time.
 */
using UnityEngine;
using System.IO;
using System;

public class ScreenshotTaker : MonoBehaviour
{
    private void Update()
    {
        if (App.CheatKeyDown(KeyCode.P))
        {
            var folder = Path.Combine(Application.persistentDataPath, "ScreenShots");
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }
            string path = Path.Combine(folder, String.Format("ScreenShot-{0}.png", DateTime.UtcNow.ToFileTimeUtc()));
            Application.CaptureScreenshot(path);
        }
    }
}
