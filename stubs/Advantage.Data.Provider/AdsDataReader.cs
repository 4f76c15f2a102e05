// Stand-in for the Advantage provider's reader (see AdsConnection.cs): it reads the rows that the
// command has already fetched, and closes the connection with it when asked to.
using System;
using System.Data;

namespace Advantage.Data.Provider
{
    public class AdsDataReader : IDataReader
    {
        private readonly IDataReader _inner;
        private readonly AdsConnection _closeWith;

        internal AdsDataReader(IDataReader inner, AdsConnection closeWith)
        {
            _inner = inner;
            _closeWith = closeWith;
        }

        public void Close()
        {
            _inner.Close();
            if (_closeWith != null)
                _closeWith.Close();
        }

        public void Dispose() { Close(); }
        public bool Read() { return _inner.Read(); }
        public bool NextResult() { return _inner.NextResult(); }
        public int Depth { get { return _inner.Depth; } }
        public bool IsClosed { get { return _inner.IsClosed; } }
        public int RecordsAffected { get { return _inner.RecordsAffected; } }
        public DataTable GetSchemaTable() { return _inner.GetSchemaTable(); }
        public int FieldCount { get { return _inner.FieldCount; } }
        public object this[int i] { get { return _inner[i]; } }
        public object this[string name] { get { return _inner[name]; } }
        public string GetName(int i) { return _inner.GetName(i); }
        public string GetDataTypeName(int i) { return _inner.GetDataTypeName(i); }
        public Type GetFieldType(int i) { return _inner.GetFieldType(i); }
        public object GetValue(int i) { return _inner.GetValue(i); }
        public int GetValues(object[] values) { return _inner.GetValues(values); }
        public int GetOrdinal(string name) { return _inner.GetOrdinal(name); }
        public bool GetBoolean(int i) { return _inner.GetBoolean(i); }
        public byte GetByte(int i) { return _inner.GetByte(i); }
        public long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferoffset, int length) { return _inner.GetBytes(i, fieldOffset, buffer, bufferoffset, length); }
        public char GetChar(int i) { return _inner.GetChar(i); }
        public long GetChars(int i, long fieldoffset, char[] buffer, int bufferoffset, int length) { return _inner.GetChars(i, fieldoffset, buffer, bufferoffset, length); }
        public Guid GetGuid(int i) { return _inner.GetGuid(i); }
        public short GetInt16(int i) { return _inner.GetInt16(i); }
        public int GetInt32(int i) { return _inner.GetInt32(i); }
        public long GetInt64(int i) { return _inner.GetInt64(i); }
        public float GetFloat(int i) { return _inner.GetFloat(i); }
        public double GetDouble(int i) { return _inner.GetDouble(i); }
        public string GetString(int i) { return _inner.GetString(i); }
        public decimal GetDecimal(int i) { return _inner.GetDecimal(i); }
        public DateTime GetDateTime(int i) { return _inner.GetDateTime(i); }
        public IDataReader GetData(int i) { return _inner.GetData(i); }
        public bool IsDBNull(int i) { return _inner.IsDBNull(i); }
    }
}
