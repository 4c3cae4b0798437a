using Contracts;
using DALRETEC.Atomic.Common;
using DALRETEC.Atomic.Common.Logger;
using Hes.Models;
using System.Collections.Generic;

namespace DALRETEC.Atomic.Core.StateMachine
{
    /// <summary>
    /// این کلاس حاوی 
    /// بایت های دستور و پاسخ مشخصی در قالب هگز استرینگ
    /// توالی های ارسال و دریافت و همچنین وضعیت موفقیت ان را ذخیره میکند
    /// </summary>
    public abstract class HeStateHex : BaseState
    {
        public override string STATE_TAG => "HeStateHex";

        public Contracts.HeadEndHex.SendOrReceive sendOrReceive { get; set; }
        public Meter Meter { get; set; }
        protected List<byte> sendBytes;
        protected List<byte> receiveBytes;

        /// <summary>
        /// آرایه ای از بایت ها
        /// که به صورت هگزا دسیمال در اینجا پر میشود
        /// </summary>
        string _sendBytesString;
        public string sendBytesString
        {
            get
            {
                return _sendBytesString;
            }
            set
            {
                // Setting this string always parses the bytes, so sendBytes and the string stay in
                // step. Null goes straight to the parser.
                this.sendBytes = Contracts.Utility.FillBytesByHexString(value);
                _sendBytesString = value;
            }
        }
        string _receiveBytesString;
        public string receiveBytesString
        {
            get
            {
                return _receiveBytesString;
            }
            set
            {
                // A null string keeps the old receiveBytes and clears only the string.
                if (value != null)
                {
                    this.receiveBytes = Contracts.Utility.FillBytesByHexString(value);
                }
                _receiveBytesString = value;
            }
        }

        public List<ReadingQuality> readingQualities { get; set; }
        public bool totalSuccess { get; set;  }
    }
}
