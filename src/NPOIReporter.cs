/*
 * Fills an Excel 97-2003 (.xls) template with report data using NPOI and saves the result as a new
 * file. GeneratorReport loads the workbook from the template path and reads a layout from the same
 * path plus ".xml", deserialized into a list of ReportSchema entries. For each entry it writes
 * named values into fixed cells, then copies the rows of the DataTable named after that sheet into
 * a data area. ReportSchema.GetPosition turns cell addresses such as "B3" into zero-based column
 * and row points. Each call reloads the template and overwrites the save file.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Collections;
using System.IO;
using System.Xml.Serialization;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.HPSF;
using System.Drawing;

namespace NPOIReport
{
    public class NPOIReporter
    {
        /// <summary>
        /// Set by InitializeWorkbook during GeneratorReport; WriteToFile relies on that having run
        /// first.
        /// </summary>
        private HSSFWorkbook _workbook;
        private string _templateFileName;
        private string _saveFileName;
        public NPOIReporter(string templateFileName, string saveFileName)
        {
            _templateFileName = templateFileName;
            _saveFileName = saveFileName;
        }
        /// <summary>
        /// Reads the template without write access, then replaces the summary property sets with
        /// new ones holding a fixed company and subject.
        /// </summary>
        private void InitializeWorkbook()
        {
            using (FileStream file = new FileStream(_templateFileName, FileMode.Open, FileAccess.Read))
            {
                _workbook = new HSSFWorkbook(file);
            }

            DocumentSummaryInformation dsi = PropertySetFactory.CreateDocumentSummaryInformation();
            dsi.Company = "Contoso";
            _workbook.DocumentSummaryInformation = dsi;

            SummaryInformation si = PropertySetFactory.CreateSummaryInformation();
            si.Subject = "NPOI Report";
            _workbook.SummaryInformation = si;
        }
        private void WriteToFile()
        {
            // FileMode.Create overwrites any existing file at the save path.
            using (FileStream file = new FileStream(_saveFileName, FileMode.Create))
            {
                _workbook.Write(file);
            }
        }
        /// <summary>
        /// Renames the caller's table to the sheet name so the lookup data.Tables[schema.SheetName]
        /// finds it.
        /// </summary>
        public bool GeneratorReport(string sheetName, Hashtable values, DataTable data)
        {
            DataSet ds = new DataSet();
            data.TableName = sheetName;
            // A table that already belongs to a DataSet (as after an adapter fill) is added as a copy.
            ds.Tables.Add(data.DataSet == null ? data : data.Copy());
            return GeneratorReport(values, ds);
        }
        public bool GeneratorReport(Hashtable values, DataSet data)
        {
            InitializeWorkbook();
            // The layout file holds one ReportSchema per sheet to fill.
            XmlSerializer serializer = new XmlSerializer(typeof(List<ReportSchema>));
            List<ReportSchema> schemaList = null;
            using (FileStream file = File.Open(_templateFileName + ".xml", FileMode.Open, FileAccess.Read))
            {
                schemaList = serializer.Deserialize(file) as List<ReportSchema>;
                file.Close();
            }

            //写入变量位置（如日期、费用等）
            foreach (ReportSchema schema in schemaList)
            {
                ISheet sheet = _workbook.GetSheet(schema.SheetName);
                foreach (ReportVariable val in schema.Variables)
                {
                    Point pos = ReportSchema.GetPosition(val.Position);
                    // A variable whose key is absent from values is written as "-".
                    string value = "-";
                    if (values.ContainsKey(val.Value))
                    {
                        value = values[val.Value].ToString();
                    }
                    // The row and cell must already exist in the template, because nothing is
                    // created here, unlike in the data area.
                    sheet.GetRow(pos.Y).GetCell(pos.X).SetCellValue(value);
                }
                //插入数据
                Point dataPos = ReportSchema.GetPosition(schema.DataAreaPosition);

                int d = 0;
                // The data set needs a table named after each sheet listed in the layout.
                foreach (DataRow row in data.Tables[schema.SheetName].Rows)
                {
                    // Row d of the table goes to sheet row dataPos.Y + d, so with DataAreaPosition
                    // "A5" the first row lands on zero-based row 4 (Excel row 5). Existing
                    // template rows are reused and missing ones are created.
                    IRow sheetRow = sheet.GetRow(dataPos.Y + d);
                    if (sheetRow == null)
                    {
                        sheetRow = sheet.CreateRow(dataPos.Y + d);
                    }
                    // Table column i lands in sheet column dataPos.X + i.
                    for (int i = 0; i < row.ItemArray.Length; i++)
                    {
                        ICell cell = sheetRow.GetCell(dataPos.X + i);
                        if (cell == null)
                        {
                            cell = sheetRow.CreateCell(dataPos.X + i);
                        }
                        // Every value is written as text via ToString, whatever the variable's
                        // ValueType.
                        cell.SetCellValue(row[i].ToString());
                    }
                    d++;
                }
            }
            WriteToFile();

            return true;
        }
    }
    [XmlRoot("Root")]
    public class ReportSchema
    {
        [XmlElement("SheetName")]
        public string SheetName;
        [XmlElement("DataAreaPosition")]
        public string DataAreaPosition;
        [XmlElement("Variables")]
        public List<ReportVariable> Variables { get; set; }

        /// <summary>
        /// Only the first character is read as the column, so single letters A to Z are covered,
        /// and the rest is parsed as a one-based row. For example, "c12" gives X=2 and Y=11. Null,
        /// empty or one-character input gives (0,0), and a row part that is not a number leaves
        /// yInt at 0, so Y becomes -1.
        /// </summary>
        public static Point GetPosition(string pos)
        {
            Point p = new Point(0, 0);
            if (string.IsNullOrEmpty(pos)) return p;
            if (pos.Length < 2) return p;
            int xInt = pos.ToUpper()[0];
            // A first character below 'A', such as a digit, returns (0,0).
            if (xInt < 'A') return p;
            p.X = xInt - 'A';
            int yInt;
            int.TryParse(pos.Substring(1, pos.Length - 1), out yInt);
            p.Y = yInt - 1;

            return p;
        }
    }
    public enum ReportValueType
    {
        Number,
        Text,
        Formula
    }
    /// <summary>
    /// One fixed cell from the layout file, where Value is the key looked up in the values
    /// hashtable.
    /// </summary>
    public struct ReportVariable
    {
        [XmlAttribute("Position")]
        public string Position;
        [XmlAttribute("ValueType")]
        public ReportValueType ValueType;
        [XmlAttribute("Value")]
        public string Value;
    }
}
