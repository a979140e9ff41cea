/*
 * Tests NPOIReporter end to end. Each case writes a small .xls template and its XML layout into a
 * temp folder, makes one report call, reopens the output and compares cell text at given
 * positions. ReportSchema.GetPosition turns those positions into indexes, and the last test checks
 * it directly.
 */
using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using Xunit;

namespace NPOIReport.Tests
{
    public class NPOIReporterTests
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so every case gets its own temp folder and
        /// the fixed file names inside it never clash.
        /// </summary>
        private readonly string _dir = Directory.CreateTempSubdirectory().FullName;
        private readonly Hashtable _values = new Hashtable { { "Title", "Fruit" } };

        // Each sheet holds "Title:" at A1, placeholders at B1 and B2 and "keep" at A4; its layout
        // writes Title to B1, the absent key Missing to B2 and the data from B4.
        private string MakeTemplate(params string[] sheetNames)
        {
            string path = Path.Combine(_dir, "template.xls");
            HSSFWorkbook workbook = new HSSFWorkbook();
            string layout = "";
            foreach (string name in sheetNames)
            {
                ISheet sheet = workbook.CreateSheet(name);
                sheet.CreateRow(0).CreateCell(0).SetCellValue("Title:");
                sheet.GetRow(0).CreateCell(1).SetCellValue("?");
                sheet.CreateRow(1).CreateCell(1).SetCellValue("?");
                sheet.CreateRow(3).CreateCell(0).SetCellValue("keep");
                // Each sheet adds one ReportSchema element, and the B2 variable has no ValueType,
                // so the tests also cover a variable without one.
                layout += "<ReportSchema><SheetName>" + name + "</SheetName><DataAreaPosition>B4</DataAreaPosition>"
                    + "<Variables Position='B1' ValueType='Text' Value='Title' /><Variables Position='B2' Value='Missing' /></ReportSchema>";
            }
            using (FileStream file = File.Create(path))
            {
                workbook.Write(file);
            }
            // The reporter reads the layout from the template's full path with ".xml" appended.
            File.WriteAllText(path + ".xml", "<ArrayOfReportSchema>" + layout + "</ArrayOfReportSchema>");
            return path;
        }

        private static DataTable MakeTable(string name, params object[][] rows)
        {
            DataTable table = new DataTable(name);
            table.Columns.Add("Item");
            table.Columns.Add("Qty", typeof(int));
            table.Columns.Add("Price", typeof(double));
            rows.ToList().ForEach(row => table.Rows.Add(row));
            return table;
        }

        private HSSFWorkbook Generate(Func<NPOIReporter, bool> call, params string[] sheetNames)
        {
            string output = Path.Combine(_dir, "report.xls");
            // The call must report success before the output file is reopened for checking.
            Assert.True(call(new NPOIReporter(MakeTemplate(sheetNames), output)));
            using (FileStream file = File.OpenRead(output))
            {
                return new HSSFWorkbook(file);
            }
        }

        private static string[] Cells(ISheet sheet, params string[] positions)
        {
            // Y is the row index and X the column index. Cells are read as strings, so every
            // checked cell must hold text, including Qty and Price.
            return positions.Select(ReportSchema.GetPosition).Select(p => sheet.GetRow(p.Y).GetCell(p.X).StringCellValue).ToArray();
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void OneTableFillsVariablesAndDataArea(bool inDataSet)
        {
            DataTable table = MakeTable("Other", new object[] { "apple", 3, 1.5 }, new object[] { "pear", 5, 2.25 });
            // A table that belongs to a DataSet must be filled the same way. Its name "Other"
            // differs from the sheet, which comes from the explicit "Report" argument.
            if (inDataSet)
            {
                new DataSet().Tables.Add(table);
            }

            HSSFWorkbook workbook = Generate(r => r.GeneratorReport("Report", _values, table), "Report");

            // "-" is the expected text for the key missing from the values. "keep" at A4 shows
            // that a data area starting at B4 leaves column A alone.
            Assert.Equal(new[] { "Title:", "Fruit", "-", "keep" }, Cells(workbook.GetSheet("Report"), "A1", "B1", "B2", "A4"));
            Assert.Equal(new[] { "apple", "3", "1.5", "pear", "5", "2.25" },
                Cells(workbook.GetSheet("Report"), "B4", "C4", "D4", "B5", "C5", "D5"));
            Assert.Equal("Contoso", workbook.DocumentSummaryInformation.Company);
            Assert.Equal("NPOI Report", workbook.SummaryInformation.Subject);
        }

        [Fact]
        public void DataSetFillsEachSheetFromItsOwnTable()
        {
            DataSet data = new DataSet();
            data.Tables.Add(MakeTable("One", new object[] { "apple", 3, 1.5 }));
            data.Tables.Add(MakeTable("Two", new object[] { "pear", 5, 2.25 }, new object[] { "plum", 12, 0.4 }));

            HSSFWorkbook workbook = Generate(r => r.GeneratorReport(_values, data), "One", "Two");

            Assert.Equal(new[] { "apple", "3", "1.5" }, Cells(workbook.GetSheet("One"), "B4", "C4", "D4"));
            // With a single data row, sheet One must have no row at index 4, so nothing is written
            // below its table.
            Assert.Null(workbook.GetSheet("One").GetRow(4));
            Assert.Equal(new[] { "Fruit", "pear", "plum", "12", "0.4" }, Cells(workbook.GetSheet("Two"), "B1", "B4", "B5", "C5", "D5"));
        }

        /// <summary>
        /// Column A is index 0 and row numbers are one-based, so "C5" gives (2, 4). Case is
        /// ignored. Empty input, a letter without a number, or a non-letter column gives (0, 0),
        /// while "Cx" keeps the column and gives row -1.
        /// </summary>
        [Theory]
        [InlineData("C5", 2, 4)]
        [InlineData("c5", 2, 4)]
        [InlineData("", 0, 0)]
        [InlineData("C", 0, 0)]
        [InlineData("@5", 0, 0)]
        [InlineData("Cx", 2, -1)]
        public void GetPositionReadsOneColumnLetterAndRowNumber(string position, int x, int y)
        {
            Assert.Equal(new Point(x, y), ReportSchema.GetPosition(position));
        }
    }
}
