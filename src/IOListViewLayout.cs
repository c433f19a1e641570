/*
 * Holds the column layout for an I/O list view. ColumnSetting is a read-only value that pairs a
 * column number with a property string and a width. IOListViewLayout groups a setting name with
 * three such columns, for contents 2 to 4. Both are filled once through their constructors and
 * exposed only through getters.
 */
namespace DRAVEVIO.Robotics.Tps.Controls
{
    /// <summary>
    /// Being a struct, a default instance has Column 0, a null Property and Width 0, and 0 is not
    /// among the column numbers listed on the constructor.
    /// </summary>
    public struct ColumnSetting
    {
        private int _columnNo;
        private string _property;
        private int _width;

        #region ctor
        /// <summary>
        /// Col struct with the parameters: 
        /// </summary>
        /// <param name="column">
        /// 1 for name
        /// 2 for value
        /// 3 for description or type or comment
        /// 4 for unit
        /// 5 for specific lable
        /// 6 for alias
        /// </param>
        /// <param name="property">this string represent the convention to be chosen for filtering/sorting (applies to column 1 and column 3)</param>
        /// <param name="width">column width</param>
        public ColumnSetting(int column, string property, int width)
        {
            // Stored without checks, so any integer is kept as the column number and the width.
            this._columnNo = column;
            this._property = property;
            this._width = width;
        }
        #endregion

        #region public properties
        /// <summary>
        /// returns the column number for showing content
        /// </summary>
        public int Column
        {
            get
            {
                return this._columnNo;
            }
        }
        /// <summary>
        /// returns a string property representing sorting convention 
        /// </summary>
        public string Property
        {
            get
            {
                return this._property;
            }
        }

        /// <summary>
        /// Width
        /// </summary>
        public int Width
        {
            get
            {
                return this._width;
            }
        }
        #endregion

    }
    /// <summary>
    /// Summary description for IOListViewLayout.
    /// </summary>
    internal class IOListViewLayout
    {
        #region private members
        private string _name;
        private ColumnSetting _col2;
        private ColumnSetting _col3;
        private ColumnSetting _col4;
        #endregion

        /// <summary>
        /// The Constructor
        /// </summary>
        public IOListViewLayout(string name, ColumnSetting col2, ColumnSetting col3, ColumnSetting col4)
        {
            // The column settings are copied in as values, so later changes to the caller's
            // variables do not reach this layout.
            _name = name;
            _col2 = col2;
            _col3 = col3;
            _col4 = col4;
        }


        /// <summary>
        /// Leaves the name null and all three columns at their defaults: Column 0, a null Property
        /// and Width 0.
        /// </summary>
        public IOListViewLayout()
        {
        }

        #region public properties
        /// <summary>
        /// returns the settingName
        /// </summary>
        public string SettingName
        {
            get
            {
                return this._name;
            }
        }
        /// <summary>
        /// returns Column for content 2
        /// </summary>
        public ColumnSetting Column2
        {
            get
            {
                return this._col2;
            }
        }
        /// <summary>
        /// returns Column for content 3
        /// </summary>
        public ColumnSetting Column3
        {
            get
            {
                return this._col3;
            }
        }
        /// <summary>
        /// returns Column for content 4
        /// </summary>
        public ColumnSetting Column4
        {
            get
            {
                return this._col4;
            }
        }
        #endregion
    }
}
