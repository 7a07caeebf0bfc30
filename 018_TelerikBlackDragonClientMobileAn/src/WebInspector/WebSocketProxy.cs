/*
 * Relays text messages over a connected socket using WebSocket framing. The constructor starts a
 * background thread that reads unmasked text frames from the server, decodes their UTF-8 payload
 * and hands each message to the receive callback. SendMessage frames outgoing text with a fresh
 * random mask, as client frames require. A read error or the server closing the connection ends
 * the thread, after which the disposal callback runs; a failed send also calls that callback.
 */
namespace Telerik.BlackDragon.Client.Mobile.Android.WebInspector
{
    using System;
    using System.IO;
    using System.Text;
    using System.Threading;
    using System.Collections.Generic;
    using System.Security.Cryptography;
    using Newtonsoft.Json;
    using System.Net.Sockets;
    using Telerik.BlackDragon.Client.Mobile.MadBee;

    class WebSocketProxy
    {
        private const string Tag = "WebSocketProxy";

        /// <summary>
        /// 0x81 is a final frame (FIN bit set) with the text opcode. It is the only first byte the
        /// reader accepts and the one the sender always writes.
        /// </summary>
        private const int TextFrameCode = 0x81;

        /// <summary>
        /// These two codes in the 7-bit length field mean the real length follows in 2 or 8 bytes.
        /// </summary>
        private const int TwoByteLengthFrameCode = 0x7E;

        private const int EightByteLengthFrameCode = 0x7F;

        private const int MaxOneByteFrameLength = 0x7D; // 125

        private const int MaxTwoByteFrameLength = 0xFFFF; // 65535

        readonly Socket webSocket;

        readonly Action disposalCallback;

        readonly Action<string> receivedMessage;
        
        readonly Encoding encoding = Encoding.UTF8;

        public WebSocketProxy(Socket webSocket, Action disposalCallback, Action<string> receivedMessage)
        {
            this.webSocket = webSocket;
            this.disposalCallback = disposalCallback;
            this.receivedMessage = receivedMessage;

            // As a background thread, it does not keep the process alive while blocked in Receive.
            new Thread(this.ReadMessages)
                {
                    IsBackground = true,
                    Name = "WebSocketProxyThread"
                }.Start();
        }

        void ReadMessages()
        {
            try
            {
                var buffer = new byte[4096];
                var twoBytesBuffer = new byte[2];
                var longerBuffer = new byte[8];

                while (true)
                {
                    // A return of 0 means the peer closed the connection, which ends the loop
                    // normally.
                    int readBytes = this.webSocket.Receive(twoBytesBuffer, 2, SocketFlags.None);
                    if (readBytes < 1)
                    {
                        break;
                    }

                    // Fragmented, binary and control frames, including ping and close, all fail
                    // this check and end the reader through the catch.
                    if (twoBytesBuffer[0] != TextFrameCode)
                    {
                        throw new NotSupportedException("The server should only send text messages.");
                    }

                    // The top bit of the second byte is the mask flag; the low 7 bits hold the
                    // length or a length code.
                    var isMasked = (twoBytesBuffer[1] & 0x80) != 0;

                    if (isMasked)
                    {
                        throw new InvalidOperationException("The server should only send unmasked messages.");
                    }                    
                    
                    int messageLength;
                    // With the mask bit clear, the byte is 0 to 127 here. A value up to 125 is the
                    // length itself, and 126 or 127 selects an extended length.
                    if (twoBytesBuffer[1] <= MaxOneByteFrameLength)
                    {
                        messageLength = twoBytesBuffer[1];
                    }
                    else
                    {
                        // NOTE: The length follows as a 2- or an 8-byte unsigned int payload in big-endian format.
                        var messageLengthBytesLength = twoBytesBuffer[1] == TwoByteLengthFrameCode ? 2 : 8;

                        readBytes = this.webSocket.Receive(longerBuffer, messageLengthBytesLength, SocketFlags.None);
                        if (readBytes < 1)
                        {
                            break;
                        }

                        messageLength = 0;
                        for (var i = 0; i < messageLengthBytesLength; i++)
                        {
                            // The bytes are read big-endian: for 0x01 0x2C the loop takes 0x2C,
                            // then adds 0x01 shifted left by 8, giving 300.
                            messageLength |= longerBuffer[messageLengthBytesLength - 1 - i] << (8 * i);
                        }
                    }

                    var bytesLeft = messageLength;
                    var stringBuilder = new StringBuilder();
                    var decoder = this.encoding.GetDecoder();

                    while (bytesLeft > 0)
                    {
                        // Reads no more than the bytes left in this frame, in chunks of up to
                        // 4096, so bytes of the next frame stay in the socket.
                        readBytes = this.webSocket.Receive(buffer, Math.Min(bytesLeft, buffer.Length), SocketFlags.None);
                        if (readBytes < 1)
                        {
                            throw new Exception("Reading ended before the whole frame was read.");
                        }

                        // The decoder keeps a multi-byte UTF-8 character split across reads until
                        // its remaining bytes arrive.
                        var chars = new char[decoder.GetCharCount(buffer, 0, readBytes)];
                        decoder.GetChars(buffer, 0, readBytes, chars, 0);
                        stringBuilder.Append(chars);
                        bytesLeft -= readBytes;
                    }

                    // The callback runs on the reader thread, and the next frame is read only
                    // after it returns.
                    this.receivedMessage(stringBuilder.ToString());
                }
            }
            catch (Exception e)
            {
                // Errors are logged as warnings and not rethrown; the finally block still runs the
                // disposal callback.
                Log.w(Tag, e);
            }
            finally
            {
                this.disposalCallback.Invoke();
            }
        }

        public void SendMessage(string message)
        {
            // NOTE: The masking key must be picked randomly for every message sent from the client.
            var maskKey = new byte[4];
            var masked = 0x80;
            using (var random = RandomNumberGenerator.Create())
            {
                random.GetBytes(maskKey);
            }

            var messageBytes = encoding.GetBytes(message);
            var bytesToSend = new List<byte>();

            bytesToSend.Add(TextFrameCode);
            int lengthBytesLength;
            if (messageBytes.Length <= MaxOneByteFrameLength)
            {
                bytesToSend.Add((byte) (messageBytes.Length | masked));
                lengthBytesLength = 0;
            }
            else if (messageBytes.Length <= MaxTwoByteFrameLength)
            {
                // For a 300-byte message, the header is 0x81, then 0x7E | 0x80 = 0xFE, then the
                // length bytes 0x01 0x2C.
                bytesToSend.Add((byte) (TwoByteLengthFrameCode | masked));
                lengthBytesLength = 2;
            }
            else
            {
                bytesToSend.Add((byte) (EightByteLengthFrameCode | masked));
                lengthBytesLength = 8;
            }

            // NOTE: If needed, the actual length follows as a 2- or an 8-byte unsigned int payload in big-endian format.
            for (var i = 0; i < lengthBytesLength; i++)
            {
                // Writes one byte at a time, starting from the most significant; the cast to long
                // lets the 8-byte case shift by up to 56 bits.
                bytesToSend.Add((byte) ((((long)messageBytes.Length >> (8 * (lengthBytesLength - 1 - i))) & 0xff)));
            }

            for (var i = 0; i < 4; i++)
            {
                bytesToSend.Add(maskKey[i]);
            }

            for (var i = 0; i < messageBytes.Length; i++)
            {
                // Each payload byte is XORed with the key byte at its index modulo 4, as WebSocket
                // masking requires.
                bytesToSend.Add((byte) (messageBytes[i] ^ maskKey[i % 4]));
            }

            try
            {
                this.webSocket.Send(bytesToSend.ToArray());
            }
            catch (Exception e)
            {
                Log.w(Tag, e);
                // A failed send triggers the disposal callback here, and the reader thread calls
                // it again when it stops.
                this.disposalCallback.Invoke();
            }
        }
    }
}
