using System;
namespace GarvoLio.Data
{
    /// <summary>
    /// プロパティ属性クラス.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
    public class PrjsPropNameAttribute : Attribute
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
        /// <param name="propertyName">書き込むプロパティー名.</param>
        public PrjsPropNameAttribute(string propertyName)
        {
            // Same shape as PropAttribute, but a separate type, so code looking for one attribute
            // will not find the other.
            Prop = propertyName;
        }
    }
}
