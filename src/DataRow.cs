/*
 * Gives query results a minimal table shape: DataTable keeps column names and a list of rows, and
 * each DataRow maps a column name to its value. AddRow pairs values with Columns by position and
 * rejects a row whose count differs.
 */
using System;
using System.Collections.Generic;
public class DataRow : Dictionary<string, object>
{
    public new object this[string column]
    {
        get {
            // A missing column reads as null instead of throwing, and the setter adds the column
            // or replaces its value.
            if (this.ContainsKey(column)) { return base[column]; }
            return null;
        }
        set {
            if (this.ContainsKey(column)) { base[column] = value; }
            else { base.Add(column, value); }
        }
    }
}
public class DataTable
{
    public List<string> Columns { get; set; }
    public List<DataRow> Rows { get; set; }

    public DataTable()
    {
        this.Columns = new List<string>();
        this.Rows = new List<DataRow>();
    }

	public DataRow this[int row]
	{
		get{
			return Rows[row];
		}
	}
    //System.Object[]をObject[]にした
    public void AddRow(Object[] values)
    {
        if (values.Length != this.Columns.Count)
        {
            throw new IndexOutOfRangeException("The number of values in the row must match the number of column");
        }
        DataRow row = new DataRow();
        for (int i = 0; i < values.Length; i++)
        {
            row[this.Columns[i]] = values[i];
        }
        this.Rows.Add(row);
    }
}
