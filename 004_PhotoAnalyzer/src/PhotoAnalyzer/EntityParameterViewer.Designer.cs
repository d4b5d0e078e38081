using CALLEREX.Description;
using PhotoAnalyzer.Controls;

namespace PhotoAnalyzer
{
    partial class EntityParameterViewer
    {
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.Control[] Editors;
        private System.Windows.Forms.ColumnHeader columnHeader2;
    }
}
