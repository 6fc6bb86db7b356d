#pragma warning disable 1591

namespace SecureClientCore.AssessmentService {
    using System.Xml.Serialization;
    
    // Data types of the AssessmentService proxy that its callers use: the exam keycode/hash pairs
    // CheckExamsState sends, and the style profile download GetStyleProfileByID returns.
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9221.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://zalnolia.com/secureassess/")]
    public partial class ExamKeyCodeWithHash {
        
        private string keyCodeField;
        
        private string hashField;
        
        /// <remarks/>
        public string KeyCode {
            get {
                return this.keyCodeField;
            }
            set {
                this.keyCodeField = value;
            }
        }
        
        /// <remarks/>
        public string Hash {
            get {
                return this.hashField;
            }
            set {
                this.hashField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CWebServiceReturnOfStyleProfileDownload))]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9221.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://zalnolia.com/secureassess/")]
    public partial class CWebServiceReturnBase {
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9221.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://zalnolia.com/secureassess/")]
    public partial class CWebServiceReturnOfStyleProfileDownload : CWebServiceReturnBase {
        
        private StyleProfileDownload returnField;
        
        /// <remarks/>
        public StyleProfileDownload Return {
            get {
                return this.returnField;
            }
            set {
                this.returnField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9221.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://zalnolia.com/secureassess/")]
    public partial class StyleProfileDownload {
        
        private byte[] zipFileDataField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")]
        public byte[] ZipFileData {
            get {
                return this.zipFileDataField;
            }
            set {
                this.zipFileDataField = value;
            }
        }
    }
}

#pragma warning restore 1591
