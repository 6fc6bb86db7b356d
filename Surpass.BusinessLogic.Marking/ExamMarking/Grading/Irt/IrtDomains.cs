/*
 * Holds the list of IRT domain group names; HasValue is true when at least one name is present.
 */
using System.Collections.Generic;
using System.Linq;

namespace Surpass.BusinessLogic.Marking.ExamMarking.Grading.Irt
{
    public class IrtDomains
    {
        private IrtDomains()
        {
            IrtDomainGroups = new List<string>();
        }

        public IrtDomains(List<string> irtDomainGroups)
        {
            // Stores the caller's list itself, so later changes to that list show through here.
            IrtDomainGroups = irtDomainGroups;
        }

        public bool HasValue { get { return IrtDomainGroups.Any(); } }

        public List<string> IrtDomainGroups { get; private set; }
    }
}
