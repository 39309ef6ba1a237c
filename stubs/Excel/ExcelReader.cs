// Stand-in for the ExcelDataReader 2.x API (namespace Excel) that the engine was written against.
// 2.x is not served; this hands on to the served ExcelDataReader 3.x and keeps the 2.x behaviour the
// engine relies on: GetString of a number cell gives its text, the typed getters convert the cell's
// value, and an empty cell reads as null.
using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Text;

namespace Excel
{
	public enum ReadOption
	{
		Strict,
		Loose
	}

	public interface IExcelDataReader : IDataReader
	{
		string Name { get; }
	}

	public static class ExcelReaderFactory
	{
		static ExcelReaderFactory()
		{
			// Registers the legacy code-page encodings, which ExcelDataReader 3.x needs on .NET
			// Core and later before it can read the older binary workbooks.
			Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
		}

		public static IExcelDataReader CreateBinaryReader(Stream fileStream)
		{
			return new BinaryReader(ExcelDataReader.ExcelReaderFactory.CreateBinaryReader(fileStream));
		}

		/// <summary>
		/// The read option is ignored in this stub and the reader is built as by the one-argument
		/// overload, unlike ExcelDataReader 2.x, which passes the option on to its binary reader.
		/// </summary>
		public static IExcelDataReader CreateBinaryReader(Stream fileStream, ReadOption option)
		{
			return CreateBinaryReader(fileStream);
		}
	}

	class BinaryReader : IExcelDataReader
	{
		readonly ExcelDataReader.IExcelDataReader inner;

		public BinaryReader(ExcelDataReader.IExcelDataReader inner)
		{
			this.inner = inner;
		}

		public string Name { get { return inner.Name; } }
		public int FieldCount { get { return inner.FieldCount; } }
		public int Depth { get { return inner.Depth; } }
		public bool IsClosed { get { return inner.IsClosed; } }
		public int RecordsAffected { get { return inner.RecordsAffected; } }
		public object this[int i] { get { return GetValue(i); } }
		public object this[string name] { get { return inner[name]; } }

		public bool Read() { return inner.Read(); }
		public bool NextResult() { return inner.NextResult(); }
		public void Close() { inner.Close(); }
		public void Dispose() { inner.Dispose(); }
		public DataTable GetSchemaTable() { return inner.GetSchemaTable(); }

		public object GetValue(int i) { return i < inner.FieldCount ? inner.GetValue(i) : null; }
		public bool IsDBNull(int i) { return GetValue(i) == null; }

		public string GetString(int i)
		{
			object value = GetValue(i);
			return value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture);
		}

		public bool GetBoolean(int i) { return Convert.ToBoolean(GetValue(i), CultureInfo.InvariantCulture); }
		public byte GetByte(int i) { return Convert.ToByte(GetValue(i), CultureInfo.InvariantCulture); }
		public char GetChar(int i) { return Convert.ToChar(GetValue(i), CultureInfo.InvariantCulture); }
		public DateTime GetDateTime(int i) { return Convert.ToDateTime(GetValue(i), CultureInfo.InvariantCulture); }
		public decimal GetDecimal(int i) { return Convert.ToDecimal(GetValue(i), CultureInfo.InvariantCulture); }
		public double GetDouble(int i) { return Convert.ToDouble(GetValue(i), CultureInfo.InvariantCulture); }
		public float GetFloat(int i) { return Convert.ToSingle(GetValue(i), CultureInfo.InvariantCulture); }
		public short GetInt16(int i) { return Convert.ToInt16(GetValue(i), CultureInfo.InvariantCulture); }
		public int GetInt32(int i) { return Convert.ToInt32(GetValue(i), CultureInfo.InvariantCulture); }
		public long GetInt64(int i) { return Convert.ToInt64(GetValue(i), CultureInfo.InvariantCulture); }

		public long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferoffset, int length) { return inner.GetBytes(i, fieldOffset, buffer, bufferoffset, length); }
		public long GetChars(int i, long fieldoffset, char[] buffer, int bufferoffset, int length) { return inner.GetChars(i, fieldoffset, buffer, bufferoffset, length); }
		public IDataReader GetData(int i) { return inner.GetData(i); }
		public string GetDataTypeName(int i) { return inner.GetDataTypeName(i); }
		public Type GetFieldType(int i) { return inner.GetFieldType(i); }
		public Guid GetGuid(int i) { return inner.GetGuid(i); }
		public string GetName(int i) { return inner.GetName(i); }
		public int GetOrdinal(string name) { return inner.GetOrdinal(name); }
		public int GetValues(object[] values) { return inner.GetValues(values); }
	}
}
