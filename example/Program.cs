/*
 * Fills a hashtable of named values and a three-row table, then passes them to NPOIReporter with
 * the template and output paths from the command line and prints the output path.
 */
using System;
using System.Collections;
using System.Data;
using NPOIReport;

namespace Example
{
    public static class Program
    {
        // Usage: example <template.xls> <output.xls>; the layout is <template.xls>.xml.
        public static void Main(string[] args)
        {
            Hashtable values = new Hashtable();
            values["Title"] = "Fruit order";
            values["Date"] = DateTime.Today.ToString("yyyy-MM-dd");

            DataTable table = new DataTable();
            table.Columns.Add("Item");
            table.Columns.Add("Qty", typeof(int));
            table.Columns.Add("Price", typeof(double));
            table.Rows.Add("apple", 3, 1.5);
            table.Rows.Add("pear", 5, 2.25);
            table.Rows.Add("plum", 12, 0.4);

            // The report is written to the sheet named "Report", so the layout file must describe
            // a sheet with that name.
            new NPOIReporter(args[0], args[1]).GeneratorReport("Report", values, table);
            Console.WriteLine(args[1]);
        }
    }
}
