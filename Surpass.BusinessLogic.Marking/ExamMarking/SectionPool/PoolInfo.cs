/*
 * A serializable description of one section pool: two numeric ids, a name and the ids of its
 * sections.
 */
using System;
using System.Collections.Generic;

namespace Surpass.BusinessLogic.Marking.ExamMarking.SectionPool
{
    [Serializable]
    public class PoolInfo
    {
        public long Id { get; set; }
        public long LocalId { get; set; }
        public string Name { get; set; }
        public List<long> SectionIds { get; set; }
    }
}
