/*
 * Maps between DataTable rows and objects of T by pairing column names with public property names:
 * ConvertToModel builds one new T per row, and ListToDt builds one column per property and one row
 * per object. Both unwrap Nullable<T>, because DataColumn types and Convert.ChangeType take only
 * the underlying type.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Biz.FenvoRa.Util
{
    /// <summary>
    /// DataTable 与对象列表之间的转换。
    /// </summary>
    /// <typeparam name="T">对象类型</typeparam>
    public class DataSetConvertor<T> where T : new()
    {
        /// <summary>
        /// 按列名转换成对象列表：列值转换成同名属性的类型，DBNull 保留属性默认值。
        /// </summary>
        /// <param name="dt">The dt.</param>
        /// <returns>List&lt;T&gt;.</returns>
        public List<T> ConvertToModel(DataTable dt)
        {
            var list = new List<T>();
            // Only writable properties that have a same-named column take part, so extra columns
            // are ignored and properties without a column keep their defaults.
            var props = typeof(T).GetProperties().Where(p => p.CanWrite && dt.Columns.Contains(p.Name)).ToList();
            foreach (DataRow row in dt.Rows)
            {
                T t = new T();
                foreach (var prop in props)
                {
                    object value = row[prop.Name];
                    // Skipping DBNull leaves the value set by new T(), such as null for a string
                    // or int? property and 0 for an int property.
                    if (value == DBNull.Value) continue;
                    // ChangeType cannot target Nullable<int>, so an int? property with a column
                    // holding 5L converts to int and gets 5.
                    Type type = Nullable.GetUnderlyingType(prop.PropertyType) ?? prop.PropertyType;
                    prop.SetValue(t, Convert.ChangeType(value, type), null);
                }
                list.Add(t);
            }
            return list;
        }

        /// <summary>
        /// 把对象列表转换成 DataTable，每个属性一列。
        /// </summary>
        /// <param name="list">The list.</param>
        /// <returns>DataTable.</returns>
        public DataTable ListToDt(List<T> list)
        {
            var dt = new DataTable(typeof(T).Name);
            var props = typeof(T).GetProperties();
            foreach (var prop in props)
            {
                // A DataColumn cannot be typed Nullable<T>, so an int? property becomes an int
                // column, and its nulls are stored as DBNull below.
                dt.Columns.Add(prop.Name, Nullable.GetUnderlyingType(prop.PropertyType) ?? prop.PropertyType);
            }
            foreach (T t in list)
            {
                // Values are taken in the same property order as the columns added above.
                dt.Rows.Add(props.Select(p => p.GetValue(t, null) ?? DBNull.Value).ToArray());
            }
            return dt;
        }
    }
}
