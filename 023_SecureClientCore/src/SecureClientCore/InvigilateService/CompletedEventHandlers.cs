#pragma warning disable 1591

namespace SecureClientCore.InvigilateService {
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void GetCentresForTokenForInvigilateCompletedEventHandler(object sender, GetCentresForTokenForInvigilateCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void GetCentresForTokenForInvigilateFromScheduleForPrintCompletedEventHandler(object sender, GetCentresForTokenForInvigilateFromScheduleForPrintCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void GetCentresForTokenForKeycodesCompletedEventHandler(object sender, GetCentresForTokenForKeycodesCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void GetCohortUsersByCriteriaCompletedEventHandler(object sender, GetCohortUsersByCriteriaCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void GetEarliestDateForExamAndCentreCompletedEventHandler(object sender, GetEarliestDateForExamAndCentreCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void GetExamInstancesForInvigilateForPrintByExamSessionIdsCompletedEventHandler(object sender, GetExamInstancesForInvigilateForPrintByExamSessionIdsCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void GetExamInstancesForInvigilateForPrintCompletedEventHandler(object sender, GetExamInstancesForInvigilateForPrintCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void GetExamInstancesForInvigilateForPrintFromScheduleScreenCompletedEventHandler(object sender, GetExamInstancesForInvigilateForPrintFromScheduleScreenCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void GetExamsForQualificationForInvigilateCompletedEventHandler(object sender, GetExamsForQualificationForInvigilateCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void GetExamsForQualificationForKeycodesCompletedEventHandler(object sender, GetExamsForQualificationForKeycodesCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void GetExamsForQualificationForPrintingInvigilationFromScheduleUICompletedEventHandler(object sender, GetExamsForQualificationForPrintingInvigilationFromScheduleUICompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void GetInvigilatorAssessmentKeycodeSlipsCompletedEventHandler(object sender, GetInvigilatorAssessmentKeycodeSlipsCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void GetInvigilatorAttendanceRegisterCompletedEventHandler(object sender, GetInvigilatorAttendanceRegisterCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void GetInvigilatorSupervisionFormCompletedEventHandler(object sender, GetInvigilatorSupervisionFormCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void GetPrintInstancesForSelectedScheduledExamIdsToPrintCompletedEventHandler(object sender, GetPrintInstancesForSelectedScheduledExamIdsToPrintCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void GetQualificationsForTokenForCentreForInvigilateCompletedEventHandler(object sender, GetQualificationsForTokenForCentreForInvigilateCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void GetQualificationsForTokenForCentreForKeycodesCompletedEventHandler(object sender, GetQualificationsForTokenForCentreForKeycodesCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void GetQualificationsForTokenForCentreForPrintingInvigilationFromScheduleUICompletedEventHandler(object sender, GetQualificationsForTokenForCentreForPrintingInvigilationFromScheduleUICompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void ModifyDurationForExamInstanceCompletedEventHandler(object sender, ModifyDurationForExamInstanceCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void GetCenterQualExamForSelectedUserInvigilateToPrintCompletedEventHandler(object sender, GetCenterQualExamForSelectedUserInvigilateToPrintCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void ProcessUploadedItemResponseFileCompletedEventHandler(object sender, ProcessUploadedItemResponseFileCompletedEventArgs e);
}

#pragma warning restore 1591
