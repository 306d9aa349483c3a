/*
 * Sets the Windows desktop wallpaper and keeps its settings in the registry. Background saves the
 * folder path, option flags, timeout and an install string under a per-user key, and reads them
 * back with defaults. It also adds or removes a startup Run entry in the machine hive. Resize
 * redraws an image into a new bitmap, SaveFile writes it as BMP, and SetBG writes the tile and
 * style values, paints the desktop color black, then applies the file.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using System.Drawing.Imaging;


namespace bgChange
{

    /// <summary>
    /// The values are single bits, so they combine with OR; for example Recursive | AutoStart is 5,
    /// stored as one DWord.
    /// </summary>
    [Flags]
    public enum Options
    {
        Recursive = 1,
        Fit_To_Screen = 2,
        AutoStart = 4,
        POS_Tile = 8,
        POS_Stretch = 16,
        POS_Center = 32
    }


    public class Background
    {

        #region Desktop Color
        private const int SPI_SETDESKWALLPAPER = 0x14;
        private const int SPIF_UPDATEINIFILE = 0x01;

        private const int COLOR_DESKTOP = 1;
        [DllImport("user32.dll", EntryPoint = "SystemParametersInfo")]
        private static extern bool SystemParametersInfo(int uiAction, int uiParam, string pvParam, int fWinIni);
        [DllImport("user32.dll", EntryPoint = "SetSysColors")]
        private static extern bool SetSysColors(int cElements, int[] lpaElements, uint[] lpaRgbValues);
        #endregion

        #region Registry

        public void Save_Registry(string Path, Options op, long TimeOut, string Install)
        {
            RegistryKey reg = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\ZenleRa\BGChange");

            reg.SetValue("Options", op, RegistryValueKind.DWord);
            reg.SetValue("Location", Path, RegistryValueKind.String);
            // TimeOut passes through UInt64 to match the QWord kind; a negative value makes
            // Convert throw.
            reg.SetValue("TimeOut", Convert.ToUInt64(TimeOut), RegistryValueKind.QWord);
            reg.SetValue("", Install, RegistryValueKind.String);

            reg.Close();
        }

        public void Open_Registry(ref string Path, ref Options op, ref long TimeOut, ref string Install)
        {
            RegistryKey reg = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\ZenleRa\BGChange");

            // Each read has a default for when the value is absent: C:\ for the location, no
            // flags, and 21600000 for the timeout.
            Path = (string)reg.GetValue("Location", @"C:\");
            op = (Options)reg.GetValue("Options", (Options)0);
            TimeOut = Convert.ToInt64(Convert.ToUInt64(reg.GetValue("TimeOut", 21600000)));
            // The unnamed default value falls back to whatever Install the caller passed in.
            Install = (string)reg.GetValue("", Install);

            reg.Close();
        }

        public void Set_AutoStart(string Path)
        {
            // Writing under LocalMachine needs write access to that hive, or CreateSubKey throws.
            RegistryKey srun = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run");
            srun.SetValue("NorteTo", Path, RegistryValueKind.String);
            srun.Close();
        }

        public void Set_No_AutoStart()
        {
            RegistryKey srun = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run");
            // Passing false makes a missing entry a no-op rather than an exception.
            srun.DeleteValue("NorteTo", false);
            srun.Close();
        }
        #endregion

        /// <summary>
        /// Parameters come as Height then Width, the reverse of the Bitmap constructor order.
        /// </summary>
        public Bitmap Resize(Image Original, int Height, int Width)
        {
            Bitmap NewPic = new Bitmap(Width, Height, PixelFormat.Format24bppRgb);

            NewPic.SetResolution(Original.HorizontalResolution, Original.VerticalResolution);
            Graphics NewG = Graphics.FromImage(NewPic);
            NewG.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            // The whole source is stretched into the target rectangle, so its aspect ratio is not
            // kept; for example, 800x600 drawn into 1920x1080.
            NewG.DrawImage(Original, new Rectangle(0, 0, Width, Height), new Rectangle(0, 0, Original.Width, Original.Height), GraphicsUnit.Pixel);

            NewG.Dispose();
            return NewPic;
        }

        public void SaveFile(string FileName, Bitmap File)
        {
            File.Save(FileName, System.Drawing.Imaging.ImageFormat.Bmp);
        }

        public void SetBG(string FileName, int tOption, int wOption)
        {

            RegistryKey cru = Registry.CurrentUser.CreateSubKey(@"Control Panel\Desktop");

            // Both values are written as strings; for example, tOption 1 with wOption 0 selects
            // tiling.
            cru.SetValue("TileWallpaper", tOption.ToString(), RegistryValueKind.String);
            cru.SetValue("WallpaperStyle", wOption.ToString(), RegistryValueKind.String);

            cru.Close();

            // Desktop color is set to black, which shows wherever the wallpaper does not cover the
            // screen.
            int[] elements = new int[] { COLOR_DESKTOP };
            uint[] colors = new uint[] { 0 };
            SetSysColors(1, elements, colors);

            // SPIF_UPDATEINIFILE makes the new wallpaper persist in the user profile.
            SystemParametersInfo(SPI_SETDESKWALLPAPER, 0, FileName, SPIF_UPDATEINIFILE);


        }

    }
}
