using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ClosedXML.Excel;
using DevExpress.Spreadsheet;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraSpreadsheet;
using Surpass.Common.CustomEditors;
using Surpass.Common.CustomEditors.Parameters;
using Xunit;

namespace CustomEditors.Tests
{
    public class SpreadsheetEditorTests
    {
        private static Form OpenEditor(UiThread ui, string path, CustomEditorModes mode)
        {
            return ui.Invoke(() =>
            {
                var editor = new SpreadsheetEditor(new CustomEditorParameters { Mode = mode, IsRecordingEnabled = false });
                editor.Open("\"" + path + "\"", "Budget");
                editor.BringToFront(ui.HostHandle);
                return (Form)Application.OpenForms.OfType<Surpass.Common.CustomEditors.SpreadsheetEditorForm.SpreadsheetEditorForm>().Single();
            });
        }

        [Fact]
        public void Each_save_of_an_edited_xlsx_writes_the_current_cells()
        {
            var path = TestFiles.CreateXlsx(TestFiles.NewFolder());
            using (var ui = new UiThread())
            {
                var form = OpenEditor(ui, path, CustomEditorModes.NoSourceMaterial);
                foreach (var (item, cost) in new[] { ("Pens", 7.25), ("Ink", 3.5) })
                {
                    ui.Invoke(() =>
                    {
                        var grid = form.Controls.Find("spreadsheetControl", true).Single().Controls.OfType<DataGridView>().Single();
                        grid[0, 2].Value = item;
                        grid[1, 2].Value = cost.ToString();
                        ((Surpass.Common.CustomEditors.CustomEditorForm.ICustomEditorForm)form).Save();
                    });

                    using (var book = new XLWorkbook(path))
                    {
                        var sheet = book.Worksheet("Data");
                        Assert.Equal(item, sheet.Cell(3, 1).GetString());
                        Assert.Equal(cost, sheet.Cell(3, 2).GetDouble());
                        Assert.Equal(4.5, sheet.Cell(2, 2).GetDouble());
                    }
                }
            }
        }

        [Fact]
        public void Restricted_mode_hides_pages_and_hides_the_hyperlink_styles_once_brought_to_front()
        {
            var path = TestFiles.CreateXlsx(TestFiles.NewFolder());
            using (var ui = new UiThread())
            {
                var form = OpenEditor(ui, path, CustomEditorModes.NoSourceMaterial);
                ui.Invoke(() =>
                {
                    var ribbon = form.Controls.OfType<RibbonControl>().Single();
                    var control = (SpreadsheetControl)form.Controls.Find("spreadsheetControl", true).Single();

                    Assert.Equal("homeRibbonPage1 formulasRibbonPage1 viewRibbonPage1", string.Join(" ", ribbon.VisiblePageNames));
                    Assert.False(ribbon.GetGroupByName("windowRibbonPageGroup1").Visible);
                    Assert.Equal(DocumentCapability.Hidden, control.Options.Behavior.Worksheet.Insert);
                    Assert.True(control.Document.Styles[BuiltInStyleId.Hyperlink].Hidden);
                    Assert.True(control.Document.Styles[BuiltInStyleId.FollowedHyperlink].Hidden);
                });
            }
        }
    }
}
