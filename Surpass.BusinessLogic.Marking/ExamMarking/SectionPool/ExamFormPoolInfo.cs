/*
 * A serializable list of the section pools of an exam form.
 */
using System;
using System.Collections.Generic;

namespace Surpass.BusinessLogic.Marking.ExamMarking.SectionPool
{
    [Serializable]
    public class ExamFormPoolInfo
    {
        public List<PoolInfo> Pools { get; set; }
    }
}
