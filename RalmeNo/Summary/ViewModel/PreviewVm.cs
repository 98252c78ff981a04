/*
 * Holds a FlowDocument for a preview view to bind to; the constructor and the property share one
 * field and raise no change notification.
 */
using System.Windows.Documents;

namespace RalmeNo.Summary.ViewModel
{
    public class PreviewVm
        {
        

        private FlowDocument mCaseFlowDocument;


        public PreviewVm(FlowDocument caseFlowDocument)
        {
            CaseFlowDocument = caseFlowDocument;
        }

        public FlowDocument CaseFlowDocument
        {
            get { return mCaseFlowDocument; }
            set { mCaseFlowDocument = value; }
        }

    }
   
}
