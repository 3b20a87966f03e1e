/*
 * Holds two groups of plain mutable data: AppSettings, a set of options that its constructor fills
 * with defaults and that Clone can copy, and BahrainyellowUser, a wrapper whose data property
 * carries a BahrainyellowUserData record of profile fields such as name, phone, flags, images and
 * showroom address. Every property is a bare get/set pair over a field with no checks, so values
 * are stored exactly as assigned and any range or consistency rule is left to the callers. Each
 * backing field carries DebuggerBrowsable Never, so debugger variable windows show only the
 * properties and not a duplicate field for each.
 */
using System.Diagnostics;

namespace Obsalin
{
    /// <summary>
    /// Options object whose fields are all strings, bools and ints, so a memberwise copy gives an
    /// independent instance.
    /// </summary>
    public class AppSettings
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string phoneFormat;
        
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string filterPhoneInitial;
        
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string username;
        
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string password;
        
        /// <summary>
        /// Defaults to false in the constructor; nothing here links it to the phone fields of
        /// BahrainyellowUserData.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool isSaveOnlyHasPhone;
        
        /// <summary>
        /// Three Min/Max pairs follow (list, next page, detail), each defaulting to 1 and 5; no
        /// unit is fixed here, and the setters accept any int, including negatives or a Min larger
        /// than its Max.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int intervalListMin;
        
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int intervalListMax;
        
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int intervalNextPageMin;
        
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int intervalNextPageMax;
        
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int intervalDetailMin;
        
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int intervalDetailMax;
        
        /// <summary>
        /// Holds a single string, not a collection; any splitting into several entries is up to its
        /// readers.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string filterUrls;
        
        public string PhoneFormat
        {
            get
            {
                return this.phoneFormat;
            }
            set
            {
                this.phoneFormat = value;
            }
        }
        
        public string FilterPhoneInitial
        {
            get
            {
                return this.filterPhoneInitial;
            }
            set
            {
                this.filterPhoneInitial = value;
            }
        }
        
        public string Username
        {
            get
            {
                return this.username;
            }
            set
            {
                this.username = value;
            }
        }
        
        public string Password
        {
            get
            {
                return this.password;
            }
            set
            {
                this.password = value;
            }
        }
        
        public bool IsSaveOnlyHasPhone
        {
            get
            {
                return this.isSaveOnlyHasPhone;
            }
            set
            {
                this.isSaveOnlyHasPhone = value;
            }
        }
        
        public int IntervalListMin
        {
            get
            {
                return this.intervalListMin;
            }
            set
            {
                this.intervalListMin = value;
            }
        }
        
        public int IntervalListMax
        {
            get
            {
                return this.intervalListMax;
            }
            set
            {
                this.intervalListMax = value;
            }
        }
        
        public int IntervalNextPageMin
        {
            get
            {
                return this.intervalNextPageMin;
            }
            set
            {
                this.intervalNextPageMin = value;
            }
        }
        
        public int IntervalNextPageMax
        {
            get
            {
                return this.intervalNextPageMax;
            }
            set
            {
                this.intervalNextPageMax = value;
            }
        }
        
        public int IntervalDetailMin
        {
            get
            {
                return this.intervalDetailMin;
            }
            set
            {
                this.intervalDetailMin = value;
            }
        }
        
        public int IntervalDetailMax
        {
            get
            {
                return this.intervalDetailMax;
            }
            set
            {
                this.intervalDetailMax = value;
            }
        }
        
        public string FilterUrls
        {
            get
            {
                return this.filterUrls;
            }
            set
            {
                this.filterUrls = value;
            }
        }
        
        /// <summary>
        /// The only option the constructor does not assign, so it stays null on a new instance
        /// until a caller sets it.
        /// </summary>
        public string ApiUrlMyObsaLin { get; set; }

        /// <summary>
        /// MemberwiseClone copies every field, including the backing field of ApiUrlMyObsaLin;
        /// because strings are immutable and the rest are value types, changing the copy never
        /// alters the source.
        /// </summary>
        public AppSettings Clone()
        {
            return (AppSettings)this.MemberwiseClone();
        }

        /// <summary>
        /// Assigns each defaulted property through its setter, so a freshly built instance has no
        /// null strings except ApiUrlMyObsaLin.
        /// </summary>
        public AppSettings()
        {
            // These three defaults come from Module1.SERT calls rather than literals, so their
            // values are whatever that method returns for each string and number pair.
            PhoneFormat = global::Module1.SERT("", 1686799849);
            FilterPhoneInitial = global::Module1.SERT("⼃⼉⼁⼉⼄", 346894130);
            // Credentials start as empty strings rather than null, so readers can call string
            // members on them without a null check.
            Username = "";
            Password = "";
            IsSaveOnlyHasPhone = false;
            // Each Min is set no higher than its Max, giving ranges of 1 to 5 until a caller
            // changes them.
            IntervalListMin = 1;
            IntervalListMax = 5;
            IntervalNextPageMin = 1;
            IntervalNextPageMax = 5;
            IntervalDetailMin = 1;
            IntervalDetailMax = 5;
            FilterUrls = global::Module1.SERT("", 115343240);
        }
    }
    
    /// <summary>
    /// Wrapper with a single data property; data is null until assigned, so readers must check it
    /// before reading data.phone or other fields.
    /// </summary>
    public class BahrainyellowUser
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private BahrainyellowUserData userData;
        
        public BahrainyellowUserData data
        {
            get
            {
                return this.userData;
            }
            set
            {
                this.userData = value;
            }
        }
    }
    
    /// <summary>
    /// Profile record whose public property names are lowercase with underscores while the fields
    /// are camelCase; code that binds by property name sees only the public names.
    /// </summary>
    public class BahrainyellowUserData
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string aboutText;
        
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool isAnonymous;
        
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool hasPhone;
        
        /// <summary>
        /// An int, so an instance never assigned an id reads 0 rather than null.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int userId;
        
        /// <summary>
        /// Array reference that stays null until set; an assigned empty array and an unset one are
        /// different states.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private BahrainyellowUserImages[] userImages;
        
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool isBanned;
        
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool isBusiness;
        
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool isPhoneVisible;
        
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string language;
        
        /// <summary>
        /// Typed as object, so any shape can be stored and readers must test or cast it before use.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private object userLocations;
        
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string userName;
        
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool isNameProvided;
        
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string phoneNumber;
        
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private BahrainyellowShowroomAddress showroomAddress;
        
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string verificationStatus;
        
        public string about
        {
            get
            {
                return this.aboutText;
            }
            set
            {
                this.aboutText = value;
            }
        }
        
        public bool anonymous
        {
            get
            {
                return this.isAnonymous;
            }
            set
            {
                this.isAnonymous = value;
            }
        }
        
        /// <summary>
        /// Independent of phone: nothing here stops has_phone being true while phone is null or
        /// empty, or the reverse.
        /// </summary>
        public bool has_phone
        {
            get
            {
                return this.hasPhone;
            }
            set
            {
                this.hasPhone = value;
            }
        }
        
        public int id
        {
            get
            {
                return this.userId;
            }
            set
            {
                this.userId = value;
            }
        }
        
        public BahrainyellowUserImages[] images
        {
            get
            {
                return this.userImages;
            }
            set
            {
                this.userImages = value;
            }
        }
        
        public bool is_banned
        {
            get
            {
                return this.isBanned;
            }
            set
            {
                this.isBanned = value;
            }
        }
        
        public bool is_business
        {
            get
            {
                return this.isBusiness;
            }
            set
            {
                this.isBusiness = value;
            }
        }
        
        /// <summary>
        /// Also independent of phone and has_phone; the three values are stored as given and never
        /// compared.
        /// </summary>
        public bool is_phone_visible
        {
            get
            {
                return this.isPhoneVisible;
            }
            set
            {
                this.isPhoneVisible = value;
            }
        }
        
        public string lang
        {
            get
            {
                return this.language;
            }
            set
            {
                this.language = value;
            }
        }
        
        public object locations
        {
            get
            {
                return this.userLocations;
            }
            set
            {
                this.userLocations = value;
            }
        }
        
        public string name
        {
            get
            {
                return this.userName;
            }
            set
            {
                this.userName = value;
            }
        }
        
        public bool name_provided
        {
            get
            {
                return this.isNameProvided;
            }
            set
            {
                this.isNameProvided = value;
            }
        }
        
        public string phone
        {
            get
            {
                return this.phoneNumber;
            }
            set
            {
                this.phoneNumber = value;
            }
        }
        
        /// <summary>
        /// Reference to a separate address type; null until set, so chained access needs a check.
        /// </summary>
        public BahrainyellowShowroomAddress showroom_address
        {
            get
            {
                return this.showroomAddress;
            }
            set
            {
                this.showroomAddress = value;
            }
        }
        
        /// <summary>
        /// Free-form string with no allowed set of values enforced here.
        /// </summary>
        public string verification_status
        {
            get
            {
                return this.verificationStatus;
            }
            set
            {
                this.verificationStatus = value;
            }
        }
    }
}
