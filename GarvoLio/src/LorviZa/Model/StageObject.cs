using System;

namespace LorviZa.Model
{
    /// <summary>
    /// ステージオブジェクトクラス
    /// </summary>
    [Serializable]
    public class StageObject : BaseObject
    {
        /// <summary>
        /// ステージプロパティ
        /// </summary>
        private StageProperty _property = new StageProperty();

        /// <summary>
        /// ステージプロパティ
        /// </summary>
        public StageProperty Property
        {
            // Each stage starts with its own StageProperty, sized (10, 5, 10).
            get { return this._property; }
            set { this._property = value; }
        }

        /// <summary>
        /// ステージ外観
        /// </summary>
        private StageAppearance _appearance = new StageAppearance();

        /// <summary>
        /// ステージ外観
        /// </summary>
        public StageAppearance Appearance
        {
            // Each stage starts with its own StageAppearance and all of its sub-objects.
            get { return _appearance; }
            set { _appearance = value; }
        }

        /// <summary>
        /// ユーザ座標
        /// </summary>
        private IIAVector3 _userCoordinate = new IIAVector3(0, 0, 0);

        /// <summary>
        /// ユーザ座標
        /// </summary>
        public IIAVector3 UserCoordinate
        {
            // Defaults to the origin.
            get { return this._userCoordinate; }
            set { this._userCoordinate = value; }
        }

        /// <summary>
        /// ステージをロックにするかどうか
        /// </summary>
        private bool _stageLock = false;

        /// <summary>
        /// ステージをロックにするかどうか
        /// </summary>
        public bool StageLock
        {
            // Unlocked by default.
            get { return this._stageLock; }
            set { this._stageLock = value; }
        }

        /// <summary>
        /// ステージを表示するかどうか
        /// </summary>
        private bool _stageDisplay = false;

        /// <summary>
        /// ステージを表示するかどうか
        /// </summary>
        public bool StageDisplay
        {
            // Hidden by default, because the field starts as false.
            get { return this._stageDisplay; }
            set { this._stageDisplay = value; }
        }

        /// <summary>
        /// スケール1あたりの値(インターバル)
        /// </summary>
        private float _interval = 1.0f;

        /// <summary>
        /// スケール1あたりの値(インターバル)
        /// </summary>
        public float Interval
        {
            // Defaults to 1.0 per scale unit. Zero or negative values are accepted.
            get { return this._interval; }
            set { this._interval = value; }
        }

        /// <summary>
        /// 静止時間
        /// </summary>
        private float _stayDuration = 0.0f;

        /// <summary>
        /// 静止時間
        /// </summary>
        public float StayDuration
        {
            // Defaults to 0. Units and bounds are not set here.
            get { return this._stayDuration; }
            set { this._stayDuration = value; }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public StageObject() {
            // ツリータイプ
            this.TreeType = TreeTypes.ALL;
        }
    }
}
