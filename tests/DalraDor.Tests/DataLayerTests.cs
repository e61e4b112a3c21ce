/*
 * Tests of the data layer. xUnit builds a new instance for each test, so the constructor gives
 * every test its own temp folder and opens the shipped game data, found from the solution folder,
 * before the test body runs. Dispose then restores persistentDataPath and deletes the folder. The
 * tests cover config files and the user copies that override them, a table read through
 * FileManager, XML configs, a save round trip checked by hash, and protobuf copies of Unity
 * structs.
 */
using System;
using System.IO;
using DalraDor;
using DalraDor.Config;
using DalraDor.File;
using DalraDor.Module.Setting;
using DalraDor.Utility;
using ProtoBuf;
using UnityEngine;
using Xunit;

namespace DalraDor.Tests
{
    /// <summary>
    /// The data layer: config and tables read through PackageManager/FileManager, saves through
    /// SaveBuffer, SaveLoadManager and BinaryFile.
    /// </summary>
    public class DataLayerTests : IDisposable
    {
        /// <summary>
        /// Unique for each instance through the Guid, so no two tests share a folder; Dispose
        /// deletes it recursively.
        /// </summary>
        readonly string temp = Path.Combine(Path.GetTempPath(), "dalrador-data-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// Captured before any test can change it, so that Dispose can put it back after the config
        /// test points it at temp.
        /// </summary>
        readonly string persistentDataPath = Application.persistentDataPath;

        /// <summary>
        /// The packages are opened on the data root first, then config/folder.json is read as the
        /// folder info table.
        /// </summary>
        public DataLayerTests()
        {
            Directory.CreateDirectory(temp);
            string root = DataRoot();
            PackageManager.InitializeInstance(root);
            PackageManager.Instance.OpenPackages("", root, "");
            FileManager.Instance.ReadInfoTable("config/folder.json");
        }

        public void Dispose()
        {
            Application.persistentDataPath = persistentDataPath;
            Directory.Delete(temp, true);
        }

        /// <summary>
        /// game/DalraDor beside DalraDor.sln, found upwards from the test assembly.
        /// </summary>
        static string DataRoot()
        {
            // Climbs one parent at a time from the test assembly folder; if no DalraDor.sln is
            // found, Parent becomes null at the filesystem root and the loop throws.
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (!System.IO.File.Exists(Path.Combine(dir.FullName, "DalraDor.sln")))
            {
                dir = dir.Parent;
            }
            return Path.Combine(dir.FullName, "game", "DalraDor");
        }

        [Fact]
        public void ConfigLoadsShippedFilesAndUserCopiesOverrideThem()
        {
            // The user copy TextConfig.json is written here, and the test expects SaveFolder to be
            // this folder.
            Application.persistentDataPath = temp;
            System.IO.File.WriteAllText(Path.Combine(temp, "TextConfig.json"), "{\"MessageScrollSpeed\":3}");
            var config = ConfigData.Instance;

            config.Initialize();

            Assert.Equal(temp, config.SaveFolder);
            Assert.Equal(1280, config.systemSetting.ScreenWidth);
            // DefaultText keeps the shipped speed 10, Text takes the user copy's 3, and Reset
            // brings Text back to 10.
            Assert.Equal(10, config.DefaultText.MessageScrollSpeed);
            Assert.Equal(3, config.Text.MessageScrollSpeed);
            Assert.Equal("BGM", config.Sound.SearchFileTagFromLabel("bgm"));
            config.Text.Reset();
            Assert.Equal(10, config.Text.MessageScrollSpeed);

            // Save writes the user copies that the next start reads.
            config.Text.MessageScrollSpeed = 7;
            // Save runs while a Main Camera with an AspectCamera is in the scene; the camera is
            // destroyed afterwards.
            var camera = new GameObject("Main Camera");
            camera.AddComponent<Camera>();
            camera.AddComponent<AspectCamera>();
            config.Save();
            UnityEngine.Object.Destroy(camera);
            config.Initialize();
            Assert.Equal(7, config.Text.MessageScrollSpeed);
            Assert.True(System.IO.File.Exists(Path.Combine(temp, "SoundConfig.json")));
        }

        [Fact]
        public void TableIsReadThroughFileManagerAndMissingTableFails()
        {
            string root = Path.Combine(temp, "root");
            Directory.CreateDirectory(Path.Combine(root, "table"));
            // Lines start with // comments, and text after // on a line is a comment too; the test
            // expects the lookup of BG01 to find bg01 with the colour of the #night line above it.
            System.IO.File.WriteAllText(Path.Combine(root, "table", "Tone.txt"), "// tones\n#night(80, 90, 100)\nbg01 // park\n");
            // Opened on this new root, so LoadTable("tone") finds table/Tone.txt there.
            PackageManager.Instance.OpenPackages("", root, "");
            var table = new BGToneTable();

            Assert.True(table.LoadTable("tone"));
            Assert.True(table.GetFromFile("BG01", out Color32 tone));
            Assert.Equal(new byte[] { 80, 90, 100 }, new[] { tone.r, tone.g, tone.b });
            Assert.False(new BGToneTable().LoadTable("missing"));
        }

        [Fact]
        public void XmlConfigsAreReadAndMissingFileLeavesThemEmpty()
        {
            var vram = new VramInfo();
            var wnd = new WndInfo();

            Assert.Single(vram.listPlane);
            Assert.True(vram.listPlane[0].disp);
            Assert.Equal(1280, vram.listPlane[0].size.x);
            Assert.Equal(new RectInt(0, 0, 1280, 720), vram.vramArea["screen"]);
            Assert.False(vram.vramArea.ContainsKey("all"));
            Assert.Equal("meswnd", wnd.GetCurrentSet().Mes.script);
            // A missing XML file gives an empty plane list and no current window set.
            Assert.Empty(new VramInfo("missing.xml").listPlane);
            Assert.Null(new WndInfo("missing.xml").GetCurrentSet());
        }

        [Fact]
        public void SaveRoundTripsThroughBinaryFileAndTamperedFileIsRefused()
        {
            var plane = new CsPlaneBase();
            Assert.True(plane.SetMotion("move 1000 100 200"));
            var manager = new SaveLoadManager();
            manager.AddSaveObject(SaveLoadManager.strSaveTypeGame, "plane", plane);
            var file = new BinaryFile(Path.Combine(temp, "save.dat"));
            using (var stream = new MemoryStream(manager.GetSaveData(SaveLoadManager.strSaveTypeGame)))
            {
                // The stream is passed to SaveWithHash with its position at the end of the data.
                stream.Position = stream.Length;
                file.SaveWithHash(stream, null);
            }
            // The name registered again loads into the new plane.
            var restored = new CsPlaneBase();
            // Registering the same name again points it at the new plane, so Load fills restored.
            manager.AddSaveObject(SaveLoadManager.strSaveTypeGame, "plane", restored);

            Assert.True(manager.Load(SaveLoadManager.strSaveTypeGame, file.LoadWithHash(null)));
            Assert.Single(restored.GetMotionList());

            byte[] bytes = System.IO.File.ReadAllBytes(file.Path);
            // Flipping one bit of the last byte breaks the hash check, so LoadWithHash returns
            // null, as it also does for a file that does not exist.
            bytes[bytes.Length - 1] ^= 1;
            System.IO.File.WriteAllBytes(file.Path, bytes);
            Assert.Null(file.LoadWithHash(null));
            Assert.Null(new BinaryFile(Path.Combine(temp, "none.dat")).LoadWithHash(null));
            Assert.Null(SaveBuffer.FromByteArray(new byte[] { 0xff, 0xff, 0x03 }));
        }

        /// <summary>
        /// A protobuf contract whose members are Unity structs; the test expects a copy through
        /// SaveBuffer to compare equal.
        /// </summary>
        [ProtoContract]
        public class UnityStructs
        {
            [ProtoMember(1)]
            public Vector3 Position;
            [ProtoMember(2)]
            public Color32 Color;
        }

        [Fact]
        public void ProtobufSavesUnityStructs()
        {
            var data = new UnityStructs { Position = new Vector3(1.5f, -2f, 3f), Color = new Color32(1, 2, 3, 4) };

            var copy = SaveBuffer.ObjectFromByteArray<UnityStructs>(SaveBuffer.ObjectToByteArray(data));

            Assert.Equal(data.Position, copy.Position);
            Assert.Equal(data.Color, copy.Color);
        }
    }
}
