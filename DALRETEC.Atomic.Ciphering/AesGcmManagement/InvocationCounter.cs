/*
 * Holds a 32-bit invocation counter and converts it to and from four big-endian bytes.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace DALRETEC.Atomic.Ciphering.AesGcmManagement
{
    public class InvocationCounter
    {
        uint _number = 0;
        public InvocationCounter()
        {
            _number = 0;
        }
        /// <summary>
        /// Increments first and then returns, so a fresh counter yields 1 on its first call; at
        /// uint.MaxValue it wraps to 0 instead of overflowing.
        /// </summary>
        public uint generateNext()
        {
            if (_number == uint.MaxValue)
                _number = 0;
            else
                _number++;
            return _number;
        }
        public uint GetIC()
        {
            return _number;
        }

        public void SetIC(uint num)
        {

            _number = num;
        }

        /// <summary>
        /// BitConverter gives host-order bytes, and taking indices 3 down to 0 gives big-endian on
        /// a little-endian host, so 0x00000105 becomes 00 00 01 05.
        /// </summary>
        public List<byte> toByteList()
        {
            List<byte> result = new List<byte>();
            var resultByte = BitConverter.GetBytes(_number);
            result.Add(resultByte[3]);
            result.Add(resultByte[2]);
            result.Add(resultByte[1]);
            result.Add(resultByte[0]);
            return result;
        }

        /// <summary>
        /// Reverses the input and reads the first four bytes, which undoes toByteList on a
        /// little-endian host; fewer than four bytes makes BitConverter throw.
        /// </summary>
        public static InvocationCounter fillByBytes(List<byte> bytes)
        {
            InvocationCounter invocationCounter = new InvocationCounter();
            var arr = bytes.ToArray();
            Array.Reverse(arr);
            invocationCounter.SetIC(BitConverter.ToUInt32(arr, 0));
            return invocationCounter;
        }




    }
}
