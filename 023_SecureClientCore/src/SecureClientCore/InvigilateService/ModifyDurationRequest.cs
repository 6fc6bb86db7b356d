#pragma warning disable 1591

namespace SecureClientCore.InvigilateService {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://assessment-vendor.example/secureassess/")]
    public partial class ModifyDurationRequest {
        
        private int examInstanceIdField;
        
        private int reasonIdField;
        
        private int assignedDurationField;
        
        private string reasonField;
        
        private bool specialRequirementsEnabledField;
        
        private bool strictControlOnDDAField;
        
        private int defaultDurationField;
        
        /// <remarks/>
        public int ExamInstanceId {
            get {
                return this.examInstanceIdField;
            }
            set {
                this.examInstanceIdField = value;
            }
        }
        
        /// <remarks/>
        public int ReasonId {
            get {
                return this.reasonIdField;
            }
            set {
                this.reasonIdField = value;
            }
        }
        
        /// <remarks/>
        public int AssignedDuration {
            get {
                return this.assignedDurationField;
            }
            set {
                this.assignedDurationField = value;
            }
        }
        
        /// <remarks/>
        public string Reason {
            get {
                return this.reasonField;
            }
            set {
                this.reasonField = value;
            }
        }
        
        /// <remarks/>
        public bool SpecialRequirementsEnabled {
            get {
                return this.specialRequirementsEnabledField;
            }
            set {
                this.specialRequirementsEnabledField = value;
            }
        }
        
        /// <remarks/>
        public bool StrictControlOnDDA {
            get {
                return this.strictControlOnDDAField;
            }
            set {
                this.strictControlOnDDAField = value;
            }
        }
        
        /// <remarks/>
        public int DefaultDuration {
            get {
                return this.defaultDurationField;
            }
            set {
                this.defaultDurationField = value;
            }
        }
    }
}

#pragma warning restore 1591
