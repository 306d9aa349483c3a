/*
 * Tests Background against the real current-user and local-machine registry keys and files in a
 * fresh random temp directory. Each test gets a new instance and ref variables seeded with
 * non-default values, so a read that skips or resets a value shows up. Registry tests write and
 * then read back. Image tests draw pictures on disk and check size, pixel format, resolution and
 * colors.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Microsoft.Win32;
using Xunit;

namespace bgChange.Tests
{
    public class BackgroundTests
    {
        private const string Settings = @"SOFTWARE\ZenleRa\BGChange";
        private readonly Background bg = new Background();
        private readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
        /// <summary>
        /// "kept" shows that a missing install value leaves the variable untouched.
        /// </summary>
        private string path = null, install = "kept";
        /// <summary>
        /// Recursive shows that a missing Options value resets op to 0.
        /// </summary>
        private Options op = Options.Recursive;
        private long timeOut = 0;

        [Fact]
        public void Save_Registry_Writes_The_Settings()
        {
            bg.Save_Registry("/pics", Options.POS_Tile, 60000, "/opt/bg");

            using (RegistryKey reg = Registry.CurrentUser.OpenSubKey(Settings))
            {
                // POS_Tile is stored as its integer value, 8.
                Assert.Equal(8, reg.GetValue("Options"));
                Assert.Equal("/pics", reg.GetValue("Location"));
                // The timeout comes back as a long, 60000L, not an int.
                Assert.Equal(60000L, reg.GetValue("TimeOut"));
                // The install directory goes into the key's unnamed default value.
                Assert.Equal("/opt/bg", reg.GetValue(""));
            }
            // A timeout of -1 must raise OverflowException.
            Assert.Throws<OverflowException>(() => bg.Save_Registry("/pics", 0, -1, "/opt/bg"));
        }

        [Fact]
        public void Open_Registry_Reads_What_Was_Saved()
        {
            bg.Save_Registry("/pics", Options.AutoStart | Options.POS_Center, 3600000, "/opt/bg");

            bg.Open_Registry(ref path, ref op, ref timeOut, ref install);

            Assert.Equal(new object[] { "/pics", Options.AutoStart | Options.POS_Center, 3600000L, "/opt/bg" }, new object[] { path, op, timeOut, install });
        }

        [Fact]
        public void Open_Registry_Gives_Defaults_For_Missing_Values()
        {
            // With false, deleting does not throw when the key is already absent.
            Registry.CurrentUser.DeleteSubKeyTree(Settings, false);

            bg.Open_Registry(ref path, ref op, ref timeOut, ref install);

            // 21600000 ms is six hours.
            Assert.Equal(new object[] { @"C:\", (Options)0, 21600000L, "kept" }, new object[] { path, op, timeOut, install });
        }

        [Fact]
        public void AutoStart_Is_Set_And_Removed()
        {
            bg.Set_AutoStart("/opt/bg/bgChange.exe");
            RegistryKey run = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run");
            Assert.Equal("/opt/bg/bgChange.exe", run.GetValue("NorteTo"));
            bg.Set_No_AutoStart();
            // The second call checks that removing an absent value does not throw.
            bg.Set_No_AutoStart();
            // The Run key opened before the removal still sees the value gone.
            Assert.Null(run.GetValue("NorteTo"));
        }

        [Fact]
        public void Resize_Scales_The_Whole_Picture_Height_First()
        {
            // A PNG, as a wallpaper is: libgdiplus gives it a DPI. Left half red, right half blue.
            string file = Path.Combine(dir, "pic.png");
            using (Bitmap pic = new Bitmap(20, 10))
            using (Graphics g = Graphics.FromImage(pic))
            {
                g.Clear(Color.Red);
                // Columns 0 to 9 stay red and columns 10 to 19 turn blue.
                g.FillRectangle(Brushes.Blue, 10, 0, 10, 10);
                pic.Save(file, ImageFormat.Png);
            }

            using (Image pic = Image.FromFile(file))
            using (Bitmap small = bg.Resize(pic, 3, 8))
            {
                // Height 3 and width 8 give Size(8, 3).
                Assert.Equal(new Size(8, 3), small.Size);
                Assert.Equal(PixelFormat.Format24bppRgb, small.PixelFormat);
                Assert.Equal(pic.HorizontalResolution, small.HorizontalResolution);
                // Squeezing 20 columns into 8 is a factor of 2.5. Column 1 maps to about source
                // column 3, in the red half, and column 6 to about 15, in the blue half, so the
                // picture is scaled whole, not cropped.
                Assert.Equal(Color.Red.ToArgb(), small.GetPixel(1, 1).ToArgb());
                Assert.Equal(Color.Blue.ToArgb(), small.GetPixel(6, 1).ToArgb());
            }
        }

        [Fact]
        public void SaveFile_Writes_A_Bmp()
        {
            string file = Path.Combine(dir, "wall.bmp");

            bg.SaveFile(file, new Bitmap(8, 3));

            using (Image saved = Image.FromFile(file))
            {
                Assert.Equal(ImageFormat.Bmp, saved.RawFormat);
                Assert.Equal(new Size(8, 3), saved.Size);
            }
        }

        [Fact]
        public void SetBG_Sets_The_Wallpaper()
        {
            string desktop = Path.Combine(dir, "desktop.txt"), file = Path.Combine(dir, "wall.bmp");
            // USER32_DESKTOP points at a file in the temp directory, and the test then expects
            // that file to hold the color and wallpaper lines.
            Environment.SetEnvironmentVariable("USER32_DESKTOP", desktop);

            bg.SetBG(file, 1, 2);

            RegistryKey cru = Registry.CurrentUser.OpenSubKey(@"Control Panel\Desktop");
            // Tile and style are stored as strings, "1" and "2".
            Assert.Equal(new object[] { "1", "2" }, new[] { cru.GetValue("TileWallpaper"), cru.GetValue("WallpaperStyle") });
            Assert.Equal(new[] { "Color1=000000", "Wallpaper=" + file }, File.ReadAllLines(desktop));
        }
    }
}
