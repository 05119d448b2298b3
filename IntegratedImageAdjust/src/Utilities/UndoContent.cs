/*
 * Records one undoable change: a key given either as a name or as an integer, an arbitrary
 * parameter object and an optional callback, stamped with an id taken from a counter that all
 * instances share.
 */
using LorviZa.Common;

namespace LorviZa.Utilities
{
    public class UndoContent
    {
        #region Variables       
        /// <summary>
        /// Each constructor post-increments this, so ids start at 0 and rise in creation order.
        /// </summary>
        private static int indexSeed;        
        private int id;       
        private string parmsName = string.Empty;
        private int parmsEnum;
        private object parms;
        public UndoCallBack undoCallBack;
        #endregion

        #region Properties
        public int Id { get => id; }
        public string ParmsName { get => parmsName; }
        public int ParmsEnum { get => parmsEnum; }
        public object Parms { get => parms; }
        #endregion

        #region Constructors       
        public UndoContent(string parmsName, object parms = default, UndoCallBack callBack = null)
        {
            this.id = indexSeed++;
            this.undoCallBack = callBack;
            this.parmsName = parmsName;
            this.parms = parms;
        }
        /// <summary>
        /// Here parmsName stays empty, while the string constructor leaves parmsEnum at 0.
        /// </summary>
        public UndoContent(int parmEnum, object parms = default, UndoCallBack callBack = null)
        {
            this.id = indexSeed++;
            this.undoCallBack = callBack;
            this.parmsEnum = parmEnum;
            this.parms = parms;
        }
        #endregion
    }

}
