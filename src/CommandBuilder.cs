/*
 * Builds a printer command as a growing byte list. ESCMFB opens a frame and by default first
 * clears earlier bytes; callers then add text, characters or raw bytes, use ESCMFB1 to split the
 * command name from its parameters and LF between parameters, and close with ESCMFE. The control
 * byte values and the conversion of text both come from the Protocol held in fp210. Passing
 * NewCommand as false keeps earlier frames, so several commands can share one buffer.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Telviro
{
    public class CommandBuilder
    {
        Protocol fp210;
        /// <summary>
        /// Accumulated bytes. ClearCommand swaps in a new list, and Command returns ToArray copies,
        /// so arrays already handed out are unaffected.
        /// </summary>
        List<byte> command = new List<byte>();
        public bool IsEmpty { get { return command.Count == 0; } }
        public byte[] Command { get { return command.ToArray(); } }
        /// <summary>
        /// Also true for an empty buffer, since 0 % 64 is 0.
        /// </summary>
        public bool Is64 { get { return command.Count % 64 == 0; } }
        public byte[] CommandNot64
        {
            get
            {
                // When the length is a multiple of 64, including zero, a space is appended to the
                // buffer itself, so this getter changes the builder. For example, 128 bytes come
                // back as 129, while 130 bytes come back unchanged.
                if (command.Count % 64 != 0)
                    return command.ToArray();
                else
                {
                    command.Add(fp210.SP); // this is space in ASCII
                    return command.ToArray();
                }
            }
        }
        public CommandBuilder()
        {
            fp210 = new Protocol();
        }
        /// <summary>
        /// Uses the caller's Protocol instead of a default one for every control byte and for text
        /// conversion.
        /// </summary>
        public CommandBuilder(ref Protocol protocol)
        {
            fp210 = protocol;
        }
        public void ClearCommand()
        {
            command = new List<byte>();
        }
        public void New()
        {
            ClearCommand();
        }
        public void ESC()
        {
            command.Add(fp210.ESC);
        }
        public void MFB()
        {
            command.Add(fp210.MFB);
        }
        public void MFB1()
        {
            command.Add(fp210.MFB1);
        }
        public void MFB2()
        {
            command.Add(fp210.MFB2);
        }
        public void MFE()
        {
            command.Add(fp210.MFE);
        }
        public void TAB()
        {
            command.Add(fp210.TAB);
        }
        public void SP()
        {
            command.Add(fp210.SP);
        }
        public void NUL()
        {
            command.Add(fp210.NUL);
        }
        public void LF()
        {
            command.Add(fp210.LF);
        }
        public void CR()
        {
            command.Add(fp210.CR);
        }
        public void LF(string str)
        {
            LF();
            String(str);
        }
        public void LF(char c)
        {
            LF();
            Char(c);
        }
        public void DLE()
        {
            command.Add(fp210.DLE);
        }
        /// <summary>
        /// Starts a frame. With the default NewCommand, every byte collected so far is discarded
        /// first.
        /// </summary>
        public void ESCMFB(bool NewCommand = true)
        {
            if (NewCommand)
                New();
            ESC();
            MFB();
        }
        public void ESCMFB1()
        {
            ESC();
            MFB1();
        }
        public void ESCMFB2()
        {
            ESC();
            MFB2();
        }
        public void ESCMFE()
        {
            ESC();
            MFE();
        }
        public void LFCR()
        {
            LF();
            CR();
        }
        public void Parameter(string str)
        {
            String(str);
        }
        public void Parameter(char c)
        {
            Char(c);
        }
        public void Parameter(byte[] array)
        {
            Array(array);
        }
        /// <summary>
        /// Text goes through the Protocol's ParseCommand rather than the plain per-character cast
        /// used by Char.
        /// </summary>
        public void String(string str)
        {
            command.AddRange(fp210.ParseCommand(str, false));
        }
        /// <summary>
        /// The cast keeps only the low 8 bits in the default unchecked context, so 300 (0x12C) is
        /// stored as 0x2C.
        /// </summary>
        public void Value(int value)
        {
            command.Add((byte)value);
        }
        public void Value(byte value)
        {
            command.Add(value);
        }
        public void Hex(byte hex)
        {
            Value(hex);
        }
        /// <summary>
        /// Keeps only the low byte of the UTF-16 code unit, so U+0141 is stored as 0x41. Only
        /// characters up to U+00FF pass through unchanged.
        /// </summary>
        public void Char(char c)
        {
            command.Add((byte)c);
        }
        public void Array(byte[] array)
        {
            command.AddRange(array);
        }
        public void BasicCommand(string str)
        {
            ESCMFB();
            String(str);
            ESCMFE();
        }
        public void BasicCommand(char c)
        {
            New();
            ESCMFB();
            Char(c);
            ESCMFE();
        }
        public void BasicCommand(string firstParam, string secondParam)
        {
            ESCMFB();
            String(firstParam);
            LF();
            String(secondParam);
            ESCMFE();
        }
        /// <summary>
        /// Produces ESC MFB, the text %s, ESC MFB1, the name, LF, the value, then ESC MFE.
        /// ConfigRead, ConfigSave and ConfigCancel follow the same shape with %r, %c s and %c c,
        /// and carry no value.
        /// </summary>
        public void ConfigSet(string configName, string configValue, bool NewCommand = true)
        {
            ESCMFB(NewCommand);
            String("%s");
            ESCMFB1();
            String(configName);
            LF();
            String(configValue);
            ESCMFE();
        }
        public void ConfigRead(string configName, bool NewCommand = true)
        {
            ESCMFB(NewCommand);
            String("%r");
            ESCMFB1();
            String(configName);
            ESCMFE();
        }
        public void ConfigSave(bool NewCommand = true)
        {
            ESCMFB(NewCommand);
            String("%c");
            ESCMFB1();
            String("s");
            ESCMFE();
        }
        public void ConfigCancel(bool NewCommand = true)
        {
            ESCMFB(NewCommand);
            String("%c");
            ESCMFB1();
            String("c");
            ESCMFE();
        }
    }
}
