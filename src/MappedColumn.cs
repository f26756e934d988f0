/*
 * Translates between a grid's actual column indexes and positions among its visible columns only.
 * BuildMap takes a snapshot of the visible columns, so it must run before the lookups and again
 * whenever column visibility changes.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;

namespace TallyConsoleApplication
{
    public class MappedColumn
    {
        private List<DataGridViewColumn> columnMap = new List<DataGridViewColumn>();

        /// <summary>
        /// Walks the columns in collection order and skips hidden ones. For example, if columns 0
        /// to 3 exist and column 1 is hidden, the map holds columns 0, 2 and 3.
        /// </summary>
        public void BuildMap( DynamicTableGridView tgv)
        {
            columnMap.Clear();

            for( int col = 0 ; col < tgv.ColumnCount ; col++ )
            {
                if ( tgv.Columns[col].Visible )
                {
                    columnMap.Add( tgv.Columns[col] );
                }
            }
        }

        public List<DataGridViewColumn> Map
        {
            get
            {
                return columnMap;
            }
        }

        public int DisplayedColumnIndex( int actualColumnIndex )
        {
            return this[actualColumnIndex];
        }

        /// <summary>
        /// Linear search for the column whose actual index is i. With the map 0, 2, 3, this[2]
        /// gives 1, and this[1] gives -1 because that column is hidden.
        /// </summary>
        public int this[int i]
        {
            get
            {
                for( int col = 0 ; col < columnMap.Count ; col++ )
                {
                    if ( columnMap[col].Index == i )
                    {
                        return col;
                    }
                }

                return -1;
            }
        }

        /// <summary>
        /// This is the inverse lookup: with the map 0, 2, 3, ToIdx(1) gives 2, and any virtIdx at
        /// or past the map count gives -1.
        /// </summary>
        public int ToIdx( int virtIdx )
        {
            if ( virtIdx < columnMap.Count )
            {
                return columnMap[virtIdx].Index;
            }

            return -1;
        }
    }
}
