/*
 * Applies one run of wallpaper settings from the command line: picture path, height, width, option
 * names and timeout in milliseconds. It first loads and prints the stored settings, then saves the
 * new ones and sets or clears start at logon. Last, it scales the picture into a .bmp beside it
 * and makes that the wallpaper.
 */
using System;
using System.Drawing;
using System.IO;

namespace bgChange
{
    // Does a wallpaper changer's part once: example.exe PICTURE HEIGHT WIDTH OPTIONS TIMEOUT
    class Program
    {
        static void Main(string[] args)
        {
            Background bg = new Background();
            string Picture = Path.GetFullPath(args[0]), Bmp = Path.ChangeExtension(Picture, ".bmp");
            string Self = typeof(Program).Assembly.Location, Location = null, Install = null;
            // Enum.Parse takes a number or comma-separated names, so "AutoStart, POS_Tile" sets
            // both flags.
            Options op = (Options)Enum.Parse(typeof(Options), args[3]), OldOp = 0;
            long TimeOut = 0;

            // Read before Save_Registry, so "Loaded" shows the previous run's values.
            bg.Open_Registry(ref Location, ref OldOp, ref TimeOut, ref Install);
            Console.WriteLine("Loaded: {0}, {1}, {2} ms, {3}", Location, OldOp, TimeOut, Install);

            bg.Save_Registry(Path.GetDirectoryName(Picture), op, long.Parse(args[4]), Path.GetDirectoryName(Self));
            bool AutoStart = (op & Options.AutoStart) != 0;
            if (AutoStart)
                bg.Set_AutoStart(Self);
            else
                bg.Set_No_AutoStart();

            using (Image Original = Image.FromFile(Picture))
                bg.SaveFile(Bmp, bg.Resize(Original, int.Parse(args[1]), int.Parse(args[2])));
            // The tile flag becomes 1 and the stretch flag becomes 2, otherwise each is 0.
            bg.SetBG(Bmp, (op & Options.POS_Tile) != 0 ? 1 : 0, (op & Options.POS_Stretch) != 0 ? 2 : 0);

            Console.WriteLine("Saved: {0}, {1}, {2} ms; start at logon {3}; wallpaper {4}", Path.GetDirectoryName(Picture), op, args[4], AutoStart ? "on" : "off", Bmp);
        }
    }
}
