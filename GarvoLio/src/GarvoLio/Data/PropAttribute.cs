using System;

namespace GarvoLio.Data
{
    /// <summary>
    /// プロパティ属性クラス.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
    public class PropAttribute : Attribute
    {
        /// <summary>
        /// プロパティー名を取得または設定します。
        /// </summary>
        /// <value>
        /// プロパティー名.
        /// </value>
        public string Prop { get; set; }


        /// <summary>
        /// コンストラクタ.
        /// </summary>
        /// <param name="prop">書き込むプロパティー名.</param>
        public PropAttribute(string prop)
        {
            // Stores the property name to write; AllowMultiple lets one property carry several
            // names.
            Prop = prop;
        }
    }
}
