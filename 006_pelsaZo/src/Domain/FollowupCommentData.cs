/*
 * Holds one follow-up comment on a patient record: sequence, record id, comment and system dates,
 * the user, comment text, type and hospital unit. Every setter calls RaisePropertyChanged with the
 * property name, so bound views update on each change. Some properties expose fields under
 * different names, noted below.
 */
using System;
using pelsaZo.Framework;

namespace pelsaZo.Domain
{
    /// <summary>
    /// Class to define the followup comment data structure
    /// </summary>
    public class FollowupCommentData : Model
    {
        private decimal? prid;
        /// <summary>
        /// seq is not nullable and starts at 0, while the ids and dates can stay null until loaded.
        /// </summary>
        private decimal seq;
        private DateTime? commentDate;
        /// <summary>
        /// systemDate is exposed as the Date property and notifies as "Date"; it is separate from
        /// commentDate.
        /// </summary>
        private DateTime? systemDate;
        private decimal? userId;
        private string userName;
        private string comment;
        private string type;
        private decimal? hospitalUnitId;
        private string hospitalUnitName;

        public decimal Seq
        {
            get
            {
                return seq;
            }

            set
            {
                seq = value;
                RaisePropertyChanged("Seq");
            }
        }

        public decimal? Prid
        {
            get
            {
                return prid;
            }

            set
            {
                prid = value;
                RaisePropertyChanged("Prid");
            }
        }

        public DateTime? CommentDate
        {
            get
            {
                return commentDate;
            }

            set
            {
                commentDate = value;
                RaisePropertyChanged("CommentDate");
            }
        }

        public DateTime? Date
        {
            get
            {
                return systemDate;
            }

            set
            {
                systemDate = value;
                RaisePropertyChanged("Date");
            }
        }

        public string UserName
        {
            get
            {
                return userName;
            }

            set
            {
                userName = value;
                RaisePropertyChanged("UserName");
            }
        }

        /// <summary>
        /// UserId and UserName are stored independently; setting the id does not look up the name.
        /// </summary>
        public decimal? UserId
        {
            get
            {
                return userId;
            }

            set
            {
                userId = value;
                RaisePropertyChanged("UserId");
            }
        }

        public string Comment
        {
            get
            {
                return comment;
            }

            set
            {
                comment = value;
                RaisePropertyChanged("Comment");
            }
        }

        public string Type
        {
            get
            {
                return type;
            }

            set
            {
                type = value;
                RaisePropertyChanged("Type");
            }
        }

        /// <summary>
        /// HospitalUnit reads and writes hospitalUnitName, the unit's text, while HospitalUnitID
        /// holds its numeric id; the two are not kept in step.
        /// </summary>
        public string HospitalUnit
        {
            get
            {
                return hospitalUnitName;
            }

            set
            {
                hospitalUnitName = value;
                RaisePropertyChanged("HospitalUnit");
            }
        }

        public decimal? HospitalUnitID
        {
            get
            {
                return hospitalUnitId;
            }

            set
            {
                hospitalUnitId = value;
                RaisePropertyChanged("HospitalUnitID");
            }
        }
    }
}
