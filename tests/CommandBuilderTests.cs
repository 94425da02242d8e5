/*
 * Checks the exact bytes that CommandBuilder and Protocol.ParseCommand produce, comparing Command
 * with frames written as spaced hex. The tests show that each builder call starts a new frame
 * unless passed false, that a parameter block follows ESC MFB1 with name and value separated by
 * LF, and that CommandNot64 pads a frame whose length is a multiple of 64.
 */
using System;
using Xunit;

namespace Telviro.Tests
{
    public class CommandBuilderTests
    {
        /// <summary>
        /// Spaces only group the bytes for reading and are removed before parsing, so "1B80 0A" is
        /// three bytes.
        /// </summary>
        static byte[] Hex(string hex)
        {
            return Convert.FromHexString(hex.Replace(" ", ""));
        }

        [Fact]
        public void ConfigSetBuildsItsFrame()
        {
            CommandBuilder builder = new CommandBuilder();
            builder.ConfigSet("name", "value");
            // ESC MFB "%s" ESC MFB1 "name" LF "value" ESC MFE
            Assert.Equal(Hex("1B80 2573 1B81 6E616D65 0A 76616C7565 1B83"), builder.Command);
        }

        [Fact]
        public void EachCommandStartsANewFrame()
        {
            CommandBuilder builder = new CommandBuilder();
            builder.ConfigSet("x", "y");
            // The earlier ConfigSet frame is discarded, so Command holds only the read frame.
            builder.ConfigRead("name");
            Assert.Equal(Hex("1B80 2572 1B81 6E616D65 1B83"), builder.Command);
            builder.ConfigSave();
            // ConfigSave and ConfigCancel share their two command bytes and differ only in the
            // single parameter byte.
            Assert.Equal(Hex("1B80 2563 1B81 73 1B83"), builder.Command);
            builder.ConfigCancel();
            Assert.Equal(Hex("1B80 2563 1B81 63 1B83"), builder.Command);
            builder.BasicCommand("ab");
            Assert.Equal(Hex("1B80 6162 1B83"), builder.Command);
            // A char argument gives a one-byte command body.
            builder.BasicCommand('x');
            Assert.Equal(Hex("1B80 78 1B83"), builder.Command);
            builder.BasicCommand("ab", "cd");
            Assert.Equal(Hex("1B80 6162 0A 6364 1B83"), builder.Command);
        }

        [Fact]
        public void NewCommandFalseAppendsToTheFrame()
        {
            CommandBuilder builder = new CommandBuilder();
            builder.ConfigSet("a", "b");
            // Passing false appends the save frame after the set frame instead of replacing it.
            builder.ConfigSave(false);
            Assert.Equal(Hex("1B80 2573 1B81 61 0A 62 1B83 1B80 2563 1B81 73 1B83"), builder.Command);
        }

        [Fact]
        public void ParseCommandTakesTextOrHexDigits()
        {
            Protocol protocol = new Protocol();
            Assert.Equal(Hex("31 42 38 30"), protocol.ParseCommand("1B80", false));
            Assert.Equal(Hex("1B80"), protocol.ParseCommand("1B80", true));
        }

        [Fact]
        public void CommandNot64AddsASpaceOnlyToAMultipleOf64()
        {
            CommandBuilder builder = new CommandBuilder();
            // 63 bytes is not a multiple of 64, so CommandNot64 is left unchanged; one more value
            // brings the length to 64, Is64 turns true and a 0x20 byte is appended, giving 65.
            builder.Array(new byte[63]);
            Assert.False(builder.Is64);
            Assert.Equal(63, builder.CommandNot64.Length);
            builder.Value(0);
            Assert.True(builder.Is64);
            byte[] command = builder.CommandNot64;
            Assert.Equal(65, command.Length);
            Assert.Equal(0x20, command[64]);
        }
    }
}
