/*
 * Maps an item element's attributes and child elements to properties for XmlSerializer. Numeric
 * attributes that may be absent are kept as strings in private fields and exposed twice: as a
 * string property bound to the attribute, and as an [XmlIgnore] nullable typed property that
 * parses on read and formats on write. ShouldSerialize methods let the serializer leave out values
 * that are empty. Equals compares two items attribute by attribute, and compares the user data as
 * serialized text.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace SecureClientCore.Model
{
    /// <summary>
    /// Items can contain various sub-items such as questions.
    /// </summary>
    [XmlRoot(ElementName = "item")]
    public class Item
    {
       

        [Required]
        [XmlAttribute("id")]
        public string Id { get; set; }

        /// <summary>
        /// Name of the item - and it may not have any spaces in it! you'll get errors when trying to retrieve data if so.
        /// </summary>
        [Required]
        [XmlAttribute("name")]
        public string Name { get; set; }

        [Required]
        [XmlAttribute("totalMark")]
        public int TotalMark { get; set; }

        [Required]
        [XmlAttribute("version")]
        public int Version { get; set; }

        [Required]
        [XmlAttribute("markingType")]
        public string MarkingType { get; set; }

        [Required]
        [XmlAttribute("markingState")]
        public string MarkingState { get; set; }

        [Required]
        [XmlAttribute("userMark")]
        public string UserMark { get; set; }


        /// <summary>
        /// Shared by MarkerUserMarkAsString and MarkerUserMark. The string side is what
        /// XmlSerializer reads and writes, and the empty string stands for no value.
        /// </summary>
        private string _markerUserMarkAsString;

        [XmlAttribute("markerUserMark")]
        public string MarkerUserMarkAsString
        {
            get { return _markerUserMarkAsString; }
            // Null is stored as the empty string, so the typed getter and Equals see only one form
            // for a missing value.
            set { _markerUserMarkAsString = value == null ? "" : value; }
        }

        [XmlIgnore]
        public double? MarkerUserMark
        {
            get
            {
                if (string.IsNullOrEmpty(_markerUserMarkAsString))
                {
                    return null;
                }
                // Parses with the invariant culture, so "2.5" reads as 2.5 whatever the machine's
                // culture is. Text that is not a number raises FormatException here.
                return Convert.ToDouble(_markerUserMarkAsString, CultureInfo.InvariantCulture);
            }
            set
            {
                // Setting null stores the empty string, which the getter maps back to null.
                _markerUserMarkAsString = value.HasValue ? value.Value.ToString(CultureInfo.InvariantCulture) : string.Empty;
            }
        }

        [Required]
        [XmlAttribute("userAttempted")]
        public string UserAttempted { get; set; }

        [Required]
        [XmlAttribute("userCompleted")]
        public string UserCompleted { get; set; }

        private string _viewingTimeAsString;
        [Required]
        [XmlAttribute("viewingTime")]
        public string ViewingTimeAsString
        {
            get { return _viewingTimeAsString; }
            // Follows the same null-to-empty rule as the other string-backed attributes. Although
            // the attribute is marked Required, an empty value still reads as a null ViewingTime.
            set { _viewingTimeAsString = value == null ? "" : value; }
        }

        [XmlIgnore]
        public int? ViewingTime
        {
            get
            {
                if (string.IsNullOrEmpty(_viewingTimeAsString))
                {
                    return null;
                }
                // Uses the current culture and accepts only whole numbers. "30" gives 30, while
                // "30.5" throws FormatException and a value beyond int range throws
                // OverflowException.
                return Convert.ToInt32(_viewingTimeAsString);
            }
            set { _viewingTimeAsString = value.HasValue ? value.ToString() : string.Empty; }
        }

        [Required]
        [XmlAttribute("flagged")]
        public string Flagged { get; set; }

        [XmlAttribute("displayName")]
        public string DisplayName { get; set; }

        [Required]
        [XmlAttribute("UsesMp4")]
        public string UsesMp4 { get; set; }

        [Required]
        [XmlAttribute("type")]
        public string Type { get; set; }

        [XmlAttribute("LO")]
        public string LearningOutcome { get; set; }

        [XmlAttribute("unit")]
        public string Unit { get; set; }

        [Required]
        [XmlAttribute("quT")]
        public string QuT { get; set; }

        [Required]
        [XmlAttribute("displayNumber")]
        public string DisplayNumber { get; set; }

        [XmlAttribute("dirty")]
        public string Dirty { get; set; }

        private string _CSOAsString;

        [XmlIgnore]
        public double? CSO
        {
            get
            {
                if (string.IsNullOrEmpty(_CSOAsString))
                {
                    return null;
                }
                // Unlike MarkerUserMark and ActualUserMark, CSO is parsed and formatted with the
                // current culture. The attribute text therefore reads back correctly only when it
                // is written and read under the same culture's number format.
                return Convert.ToDouble(_CSOAsString);
            }
            set { _CSOAsString = value.HasValue ? value.ToString() : string.Empty; }
        }

        [XmlAttribute("CSO")]
        public string CSOAsString
        {
            get { return _CSOAsString; }
            set { _CSOAsString = value == null ? "" : value; }
        }

        /// <summary>
        /// XmlSerializer calls this by naming convention, and returning false leaves the CSO
        /// attribute out. The check goes through CSO, so an empty string omits the attribute, while
        /// text that does not parse throws during serialization.
        /// </summary>
        public bool ShouldSerializeCSOAsString()
        {
            return CSO.HasValue;
        }


        [XmlAttribute("mediaPlays")]
        public string MediaPlays { get; set; }

        // Contains current user response and student notes, when loading from server need to attempt to unpack, for populating UI controls (NB - cannot specify XElement in XmlAttribute, so need to specify Element)
        [XmlElement("userData")]
        public XElement UserData { get; set; }


        /// <summary>
        /// Backs ActualUserMark, which parses and formats as a decimal with the invariant culture.
        /// A mark such as "1.25" therefore reads as 1.25 and is written back as "1.25".
        /// </summary>
        private string _actualUserMarkAsString;

        [XmlIgnore]
        public decimal? ActualUserMark
        {
            get
            {
                if (string.IsNullOrEmpty(_actualUserMarkAsString))
                {
                    return null;
                }
                return Convert.ToDecimal(_actualUserMarkAsString, CultureInfo.InvariantCulture);
            }
            set
            {
                _actualUserMarkAsString = value.HasValue ? value.Value.ToString(CultureInfo.InvariantCulture) : string.Empty;
            }
        }

        [XmlAttribute("actualUserMark")]
        public string ActualUserMarkAsString
        {
            get { return _actualUserMarkAsString; }
            set { _actualUserMarkAsString = value == null ? "" : value; }
        }

        public bool ShouldSerializeActualUserMarkAsString()
        {
            return ActualUserMark.HasValue;
        }

        [XmlAttribute("sel")]
        public string Sel { get; set; }

        [XmlAttribute("wei")]
        public string Wei { get; set; }

        [XmlAttribute("asC")]
        public string AsC { get; set; }

        [XmlAttribute("dad")]
        public string Dad { get; set; }

        [XmlAttribute("ans")]
        public string Ans { get; set; }

        [XmlAttribute("cbm")]
        public bool Cbm { get; set; }

        [XmlAttribute("caS")]
        public string Cas { get; set; }

        private string _surpassGroupIdAsString;

        [XmlIgnore]
        public int? SurpassGroupId
        {
            get
            {
                if (string.IsNullOrEmpty(_surpassGroupIdAsString))
                {
                    return null;
                }
                // Follows the same integer rule as ViewingTime: current culture and whole numbers
                // only, and an empty attribute means no group.
                return Convert.ToInt32(_surpassGroupIdAsString);
            }
            set { _surpassGroupIdAsString = value.HasValue ? value.ToString() : string.Empty; }
        }

        [XmlAttribute("surpassGroupID")]
        public string SurpassGroupIdAsString
        {
            get { return _surpassGroupIdAsString; }
            set { _surpassGroupIdAsString = value == null ? "" : value; }
        }

        public bool ShouldSerializeSurpassGroupIdAsString()
        {
            return SurpassGroupId.HasValue;
        }

        [XmlAttribute("surpassGroupName")]
        public string SurpassGroupName { get; set; }

        /// <summary>
        /// Leaves the surpassGroupName attribute out when the name is null or empty, rather than
        /// writing an empty attribute.
        /// </summary>
        public bool ShouldSerializeSurpassGroupName()
        {
            return !string.IsNullOrEmpty(SurpassGroupName);
        }

        private string _reMarkedAsString;
        [XmlIgnore]
        public int? ReMarked
        {
            get
            {
                if (string.IsNullOrEmpty(_reMarkedAsString))
                {
                    return null;
                }
                // An empty reMarked attribute reads as null, and through
                // ShouldSerializeReMarkedAsString it is left out again on write.
                return Convert.ToInt32(_reMarkedAsString);
            }
            set { _reMarkedAsString = value.HasValue ? value.ToString() : string.Empty; }
        }

        [XmlAttribute("reMarked")]
        public string ReMarkedAsString
        {
            get { return _reMarkedAsString; }
            set { _reMarkedAsString = value == null ? "" : value; }
        }

        public bool ShouldSerializeReMarkedAsString()
        {
            return ReMarked.HasValue;
        }

        [XmlElement(ElementName = "LOItemMetaData")]
        public string LOItemMetaData { get; set; }

        /// <summary>
        /// Omits the LOItemMetaData element when its value is null or empty.
        /// </summary>
        public bool ShouldSerializeLOItemMetaData()
        {
            return !string.IsNullOrEmpty(LOItemMetaData);
        }

        /// <summary>
        /// An item counts as having a response whenever UserData is set, whatever the element
        /// contains.
        /// </summary>
        public bool HasResponse()
        {
            return UserData != null;
        }

        /// <summary>
        /// Compares each listed attribute in turn and returns false at the first difference, and
        /// item must not be null. Optional strings go through the null-as-empty helper.
        /// DisplayNumber, Flagged, MarkingState, MarkingType, QuT, Type, UserAttempted,
        /// UserCompleted, UserMark and UsesMp4 call Equals on this item's value, so they throw if
        /// that value is null. The nullable typed properties are parsed on both sides, and UserData
        /// is compared as XML text. Cbm, Cas, Ans and Dad take no part, and this overload does not
        /// override Object.Equals.
        /// </summary>
        public bool Equals(Item item)
        {
            if (!ActualUserMark.Equals(item.ActualUserMark) ||
                !Equals(ActualUserMarkAsString, item.ActualUserMarkAsString) ||
                !Equals(AsC, item.AsC) ||
                !CSO.Equals(item.CSO) ||
                !Equals(CSOAsString, item.CSOAsString) ||
                !Equals(Dirty, item.Dirty) ||
                !Equals(DisplayName, item.DisplayName) ||
                !DisplayNumber.Equals(item.DisplayNumber) ||
                !Flagged.Equals(item.Flagged) ||
                !Equals(Id, item.Id) ||
                !Equals(LOItemMetaData, item.LOItemMetaData) ||
                !Equals(LearningOutcome, item.LearningOutcome) ||
                !MarkerUserMark.Equals(item.MarkerUserMark) ||
                !Equals(MarkerUserMarkAsString, item.MarkerUserMarkAsString) ||
                !MarkingState.Equals(item.MarkingState) ||
                !MarkingType.Equals(item.MarkingType) ||
                !Equals(MediaPlays, item.MediaPlays) ||
                !Equals(Name, item.Name) ||
                !QuT.Equals(item.QuT) ||
                !ReMarked.Equals(item.ReMarked) ||
                !Equals(ReMarkedAsString, item.ReMarkedAsString) ||
                !Equals(Sel, item.Sel) ||
                !SurpassGroupId.Equals(item.SurpassGroupId) ||
                !Equals(SurpassGroupIdAsString, item.SurpassGroupIdAsString) ||
                !Equals(SurpassGroupName, item.SurpassGroupName) ||
                !TotalMark.Equals(item.TotalMark) ||
                !Type.Equals(item.Type) ||
                !Equals(Unit, item.Unit) ||
                !UserAttempted.Equals(item.UserAttempted) ||
                !UserCompleted.Equals(item.UserCompleted) ||
                !Equals(UserData == null ? null : UserData.ToString(), item.UserData == null ? null : item.UserData.ToString()) ||
                !UserMark.Equals(item.UserMark) ||
                !UsesMp4.Equals(item.UsesMp4) ||
                !Version.Equals(item.Version) ||
                !ViewingTime.Equals(item.ViewingTime) || !Equals(Wei, item.Wei))
            {
                return false;
            }
            return true;        
        }

        /// <summary>
        /// Treats null and the empty string as equal. Otherwise it compares ordinally and
        /// case-sensitively, so "A" and "a" differ.
        /// </summary>
        public bool Equals(string firstString, string secondString)
        {
            string firstStringValue = firstString == null ? "" : firstString;
            string secondStringValue = secondString == null ? "" : secondString;
            return firstStringValue.Equals(secondStringValue);
        }
    }
}
