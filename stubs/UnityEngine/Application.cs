// Stand-in for UnityEngine.Application (Unity 4 API): scene loading through the host's registered scene
// builders, Quit, persistentDataPath and a placeholder CaptureScreenshot.
using System;
using System.IO;

namespace UnityEngine {

    public static class Application {
        public static string loadedLevelName { get { return Engine.levelName; } }
        /// <summary>
        /// Returns the host's data folder, whereas Unity returns a folder chosen for the platform
        /// and the application.
        /// </summary>
        public static string persistentDataPath { get { return Host.dataPath; } }

        public static bool CanStreamedLevelBeLoaded(string levelName) { return Engine.scenes.ContainsKey(levelName); }

        // Loads at the end of the frame.
        public static void LoadLevel(string name) {
            if (!CanStreamedLevelBeLoaded(name)) {
                Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            Engine.pendingLevel = name;
        }

        public static AsyncOperation LoadLevelAsync(string levelName) {
            var op = new AsyncOperation();
            LoadLevel(levelName);
            // In Unity the operation finishes over later frames while the level streams in; here
            // it turns done once the next frame has built the scene, and at once when the level is
            // not registered.
            if (Engine.pendingLevel == levelName) Engine.pendingLoad = op; else op.done = true;
            return op;
        }

        public static void Quit() { Host.quit = true; }

        // Writes a blank 1x1 grey-scale PNG.
        public static void CaptureScreenshot(string filename) {
            var png = new MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A });
            Chunk(png, "IHDR", new byte[] { 0, 0, 0, 1, 0, 0, 0, 1, 8, 0, 0, 0, 0 });
            // zlib stream: one stored block holding the scanline (filter 0, pixel 0), then its Adler-32 (0x00020001)
            Chunk(png, "IDAT", new byte[] { 0x78, 0x01, 0x01, 0x02, 0x00, 0xFD, 0xFF, 0x00, 0x00, 0x00, 0x02, 0x00, 0x01 });
            Chunk(png, "IEND", new byte[0]);
            string dir = Path.GetDirectoryName(Path.GetFullPath(filename));
            Directory.CreateDirectory(dir);
            File.WriteAllBytes(filename, png.ToArray());
        }

        static void Chunk(Stream s, string type, byte[] data) {
            byte[] body = new byte[4 + data.Length];
            for (int i = 0; i < 4; i++) body[i] = (byte)type[i];
            Array.Copy(data, 0, body, 4, data.Length);
            WriteInt(s, (uint)data.Length);
            s.Write(body);
            WriteInt(s, Crc(body));
        }

        static void WriteInt(Stream s, uint v) {
            s.Write(new byte[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v });
        }

        static uint Crc(byte[] bytes) {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in bytes) {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            return ~crc;
        }
    }
}
