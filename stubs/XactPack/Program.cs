// Stand-in for Microsoft's XACT authoring tool (Xact.exe / XactBld.exe), which built the game's
// sounds.xgs, "Wave Bank.xwb" and "Sound Bank.xsb" and cannot be had here. It writes those three
// binaries in the layout that MonoGame's AudioEngine, WaveBank and SoundBank readers parse, with
// one cue per line of a list file, each a plain synthesised tone (16-bit mono PCM, 22050 Hz).
// Usage: XactPack <cue list> <output folder>. List lines: "name seconds [music]"; music cues go
// in the Music category and loop, the others in Default. # starts a comment.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace XactPack
{
    class Program
    {
        const int Rate = 22050;
        const byte Volume0dB = 0xB4;
        static readonly string[] Categories = { "Global", "Default", "Music" };

        static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("Usage: XactPack <cue list> <output folder>");
                return 1;
            }
            List<string> names = new List<string>();
            List<bool> music = new List<bool>();
            List<byte[]> waves = new List<byte[]>();
            foreach (string line in File.ReadAllLines(args[0]))
            {
                string[] f = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (f.Length < 2 || f[0].StartsWith("#"))
                    continue;
                names.Add(f[0]);
                music.Add(f.Length > 2 && f[2] == "music");
                double seconds = double.Parse(f[1], CultureInfo.InvariantCulture);
                waves.Add(Tone(220 * Math.Pow(2, names.Count % 24 / 12.0), seconds, music[music.Count - 1]));
            }
            Directory.CreateDirectory(args[1]);
            File.WriteAllBytes(Path.Combine(args[1], "sounds.xgs"), Settings());
            File.WriteAllBytes(Path.Combine(args[1], "Wave Bank.xwb"), WaveBank(waves));
            File.WriteAllBytes(Path.Combine(args[1], "Sound Bank.xsb"), SoundBank(names, music));
            Console.WriteLine("XactPack: " + names.Count + " cues written to " + args[1]);
            return 0;
        }

        /// <summary>
        /// A sine tone; looping tones hold whole cycles and no fades so the loop is seamless.
        /// </summary>
        static byte[] Tone(double freq, double seconds, bool loop)
        {
            int n = (int)(seconds * Rate);
            if (loop)
                freq = Math.Round(freq * n / Rate) * Rate / n;
            byte[] data = new byte[n * 2];
            for (int i = 0; i < n; i++)
            {
                double fade = loop ? 1 : Math.Min(1, Math.Min(i, n - i) / (0.005 * Rate));
                short s = (short)(8000 * fade * Math.Sin(2 * Math.PI * freq * i / Rate));
                data[i * 2] = (byte)s;
                data[i * 2 + 1] = (byte)(s >> 8);
            }
            return data;
        }

        static void Name(BinaryWriter w, string name, int size)
        {
            byte[] b = new byte[size];
            Encoding.UTF8.GetBytes(name, 0, name.Length, b, 0);
            w.Write(b);
        }

        static byte[] NameTable(IEnumerable<string> names)
        {
            return Encoding.UTF8.GetBytes(string.Join("\0", names) + "\0");
        }

        /// <summary>
        /// Global settings (.xgs): the categories and the cue variables Cue.Apply3D sets.
        /// </summary>
        static byte[] Settings()
        {
            string[] vars = { "Distance", "OrientationAngle" };
            float[] maxima = { float.MaxValue, 180f };
            byte[] catNames = NameTable(Categories);
            const int catsAt = 77;
            int varsAt = catsAt + 10 * Categories.Length;
            int catNamesAt = varsAt + 13 * vars.Length;
            int varNamesAt = catNamesAt + catNames.Length;

            MemoryStream ms = new MemoryStream();
            BinaryWriter w = new BinaryWriter(ms);
            w.Write(0x46534758u);                   // "XGSF"
            w.Write((ushort)0);                     // tool version
            w.Write((ushort)42);                    // format version
            w.Write((ushort)0);                     // crc, not checked
            w.Write(0L);                            // last modified
            w.Write((byte)1);                       // platform
            w.Write((ushort)Categories.Length);
            w.Write((ushort)vars.Length);
            w.Write(0);                             // two unknown shorts
            w.Write((ushort)0);                     // RPC curves
            w.Write((ushort)0);                     // DSP presets
            w.Write((ushort)0);                     // DSP parameters
            foreach (int offset in new[] { catsAt, varsAt, 0, 0, 0, 0, catNamesAt, varNamesAt, 0, 0, 0 })
                w.Write(offset);
            foreach (string cat in Categories)
            {
                w.Write((byte)0xFF);                // no instance limit
                w.Write(0);                         // fade in and out
                w.Write((byte)0);                   // instance flags
                w.Write((ushort)0);
                w.Write(Volume0dB);
                w.Write((byte)(cat == "Music" ? 3 : 2)); // public, Music is background music
            }
            for (int i = 0; i < vars.Length; i++)
            {
                w.Write((byte)0x0D);                // public, per cue instance, reserved
                w.Write(0f);                        // initial value
                w.Write(0f);                        // minimum
                w.Write(maxima[i]);
            }
            w.Write(catNames);
            w.Write(NameTable(vars));
            return ms.ToArray();
        }

        /// <summary>
        /// In-memory wave bank (.xwb) named "Wave Bank", one PCM entry per cue.
        /// </summary>
        static byte[] WaveBank(List<byte[]> waves)
        {
            const int bankAt = 52, bankSize = 96, entrySize = 24;
            int entriesAt = bankAt + bankSize;
            int dataAt = entriesAt + entrySize * waves.Count;
            int dataSize = 0;
            foreach (byte[] wave in waves)
                dataSize += (wave.Length + 3) & ~3;

            MemoryStream ms = new MemoryStream();
            BinaryWriter w = new BinaryWriter(ms);
            w.Write(0x444E4257u);                   // "WBND"
            w.Write(46);                            // version
            w.Write(44);                            // header version
            foreach (int value in new[] { bankAt, bankSize, entriesAt, entrySize * waves.Count, 0, 0, 0, 0, dataAt, dataSize })
                w.Write(value);
            w.Write(0);                             // flags: in memory, no entry names
            w.Write(waves.Count);
            Name(w, "Wave Bank", 64);
            w.Write(entrySize);
            w.Write(64);                            // entry name size
            w.Write(4);                             // alignment
            w.Write(0);                             // compact format
            w.Write(0L);                            // build time
            // Mini format: PCM, 1 channel, the rate, block align 2, 16 bits.
            int format = (1 << 2) | (Rate << 5) | (2 << 23) | (1 << 31);
            int offset = 0;
            foreach (byte[] wave in waves)
            {
                w.Write((wave.Length / 2) << 4);    // duration in samples, flags
                w.Write(format);
                w.Write(offset);
                w.Write(wave.Length);
                w.Write(0);                         // loop start
                w.Write(0);                         // loop length
                offset += (wave.Length + 3) & ~3;
            }
            foreach (byte[] wave in waves)
            {
                w.Write(wave);
                w.Write(new byte[-wave.Length & 3]);
            }
            return ms.ToArray();
        }

        /// <summary>
        /// Sound bank (.xsb): a simple cue per wave, named after it, playing track i of "Wave
        /// Bank". Music cues get a complex sound whose one clip plays the wave looped forever.
        /// </summary>
        static byte[] SoundBank(List<string> names, List<bool> music)
        {
            const int waveBanksAt = 74;
            const int cuesAt = waveBanksAt + 64;
            byte[] cueNames = NameTable(names);
            int cueNamesAt = cuesAt + 5 * names.Count;
            int soundsAt = cueNamesAt + cueNames.Length;

            MemoryStream ms = new MemoryStream();
            BinaryWriter w = new BinaryWriter(ms);
            w.Write(0x4B424453u);                   // "SDBK"
            w.Write((ushort)0);                     // tool version
            w.Write((ushort)43);                    // format version
            w.Write((ushort)0);                     // crc, not checked
            w.Write(0L);                            // last modified
            w.Write((byte)1);                       // platform
            w.Write((ushort)names.Count);           // simple cues
            w.Write((ushort)0);                     // complex cues
            w.Write((ushort)0);
            w.Write((ushort)names.Count);           // all cues
            w.Write((byte)1);                       // wave banks
            w.Write((ushort)names.Count);           // sounds
            w.Write((ushort)cueNames.Length);
            w.Write((ushort)0);
            foreach (int offset in new[] { cuesAt, 0, cueNamesAt, 0, 0, 0, waveBanksAt, 0, 0, soundsAt })
                w.Write(offset);
            Name(w, "Wave Bank", 64);
            int soundAt = soundsAt;
            for (int i = 0; i < names.Count; i++)
            {
                w.Write((byte)4);                   // cue flags
                w.Write(soundAt);
                soundAt += music[i] ? 36 : 12;
            }
            w.Write(cueNames);
            for (int i = 0; i < names.Count; i++)
            {
                w.Write((byte)(music[i] ? 1 : 0));  // complex sound or simple
                w.Write((ushort)(music[i] ? 2 : 1)); // category
                w.Write(Volume0dB);
                w.Write((short)0);                  // pitch
                w.Write((byte)0);                   // priority
                w.Write((ushort)0);
                if (!music[i])
                {
                    w.Write((ushort)i);             // track
                    w.Write((byte)0);               // wave bank
                    continue;
                }
                w.Write((byte)1);                   // one clip
                w.Write(Volume0dB);
                w.Write((int)ms.Position + 8);      // its event list follows the clip
                w.Write(0);                         // no filter
                w.Write((byte)1);                   // one event
                w.Write(1);                         // play wave at time 0
                w.Write((ushort)0);                 // random offset
                w.Write((ushort)0);
                w.Write((ushort)i);                 // track
                w.Write((byte)0);                   // wave bank
                w.Write((byte)255);                 // loop forever
                w.Write(0);
            }
            return ms.ToArray();
        }
    }
}
