/*
 * Records one quality note about a reading: an Error, optional extra text, the reporting system, a
 * timestamp string and reporter details. The constructors that take an Error stamp TimeStamp with
 * the time of creation. asyncSentFlag starts false and, lacking DataMember, is kept out of the
 * data contract.
 */
using System;
using System.Runtime.Serialization;

// ReSharper disable InconsistentNaming

namespace Contracts {

    [Serializable]
    [DataContract]
    public class ReadingQuality:IPrototype<ReadingQuality> {

        [DataMember]
        public Int64 readingId { get; set; }

        [DataMember]
        public Error Comment { get; set; }

        [DataMember]
        public string AdditionalComment { get; set; }

        [DataMember]
        public SystemIdentifierCode Source { get; set; }

        [DataMember]
        public string TimeStamp { get; set; }
        
        [DataMember]
        public int ReadingQualityType { get; set; }

        [DataMember]
        public string ReporterIp { get; set; }

        [DataMember]
        public string ReporterMessage { get; set; }

        public bool asyncSentFlag { get; set; }

        public ReadingQuality(Error comment, SystemIdentifierCode source) {
            this.Comment = comment;
            this.Source = source;
            // DateTime.Now.ToString() gives local time formatted by the current culture, so the
            // text differs between machines.
            this.TimeStamp = DateTime.Now.ToString();
            this.asyncSentFlag = false;
        }

        public ReadingQuality(Error comment, string AdditionalComment, SystemIdentifierCode source) {
            this.Comment = comment;
            this.AdditionalComment = AdditionalComment;
            this.Source = source;
            this.TimeStamp = DateTime.Now.ToString();
            this.asyncSentFlag = false;
        }

        /// <summary>
        /// Leaves Source at its first value, HeadEndSystem.
        /// </summary>
        public ReadingQuality(Error comment) {
            this.Comment = comment;
            this.TimeStamp = DateTime.Now.ToString();
            this.asyncSentFlag = false;
        }

        /// <summary>
        /// Like the Error-only constructor, this one leaves Source at its default value.
        /// </summary>
        public ReadingQuality(Error comment, string AdditionalComment) {
            this.Comment = comment;
            this.AdditionalComment = AdditionalComment;
            this.TimeStamp = DateTime.Now.ToString();
            this.asyncSentFlag = false;
        }

        /// <summary>
        /// Comment, AdditionalComment and TimeStamp all stay null here.
        /// </summary>
        public ReadingQuality() {
            asyncSentFlag = false;
        }

        /// <summary>
        /// Reads Comment.errorString, so Comment must be set first. An instance built by the
        /// parameterless constructor throws NullReferenceException here.
        /// </summary>
        public override string ToString() {
            return "Source: " + Source + " Result: " + Comment.errorString;
        }

    }
}
