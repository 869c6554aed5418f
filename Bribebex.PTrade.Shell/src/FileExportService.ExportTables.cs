/*
 * Builds the empty, schema-only DataTable objects for export, one factory per column layout. Every
 * column name and both column types come from StringResource by numeric id at run time, so each
 * layout is defined only by its sequence of ids. Each method resolves two types with Type.GetType,
 * then fills Columns through the collection initializer, which calls Columns.Add(name, type) in
 * listed order. The methods share no state and return a new table on each call.
 */
using System;
using System.Data;
using DevExpress.Xpf.Grid;
using TORREBEX.WPF.Core;
using Bribebex.Debug;

namespace Bribebex.PTrade.Shell
{
    public partial class FileExportService
    {
        /// <summary>
        /// Widest layout at 32 columns; only ids 15794 and 15836 use otherType and every other
        /// column uses commonType. Columns.Add rejects a name already present, so two ids that
        /// resolve to the same string would throw while the table is being built.
        /// </summary>
        private DataTable CreateExportTable1()
        {
            // Type.GetType with a name alone returns null rather than throwing when the name
            // cannot be resolved, and DataColumn rejects a null type, so a bad resource shows up
            // as an exception on the first Add that uses it.
            var commonType = Type.GetType(StringResource.Get(15104));
            // The lookup is repeated in every factory and is not cached, so each call pays for
            // both resolutions again.
            var otherType = Type.GetType(StringResource.Get(15806));
            // Initializer entries run top to bottom, so moving a line changes that column's
            // ordinal position in the returned table.
            return new DataTable
            {
                Columns =
                {
                    { StringResource.Get(15092), commonType },
                    { StringResource.Get(15726), commonType },
                    { StringResource.Get(15194), commonType },
                    { StringResource.Get(15438), commonType },
                    { StringResource.Get(15262), commonType },
                    { StringResource.Get(15282), commonType },
                    { StringResource.Get(15738), commonType },
                    { StringResource.Get(15758), commonType },
                    { StringResource.Get(15350), commonType },
                    { StringResource.Get(15134), commonType },
                    { StringResource.Get(15370), commonType },
                    { StringResource.Get(15390), commonType },
                    { StringResource.Get(15402), commonType },
                    { StringResource.Get(15424), commonType },
                    { StringResource.Get(15770), commonType },
                    { StringResource.Get(15782), commonType },
                    { StringResource.Get(15462), commonType },
                    { StringResource.Get(15794), otherType },
                    { StringResource.Get(15836), otherType },
                    { StringResource.Get(15486), commonType },
                    { StringResource.Get(15506), commonType },
                    { StringResource.Get(15848), commonType },
                    { StringResource.Get(15530), commonType },
                    { StringResource.Get(15542), commonType },
                    { StringResource.Get(15170), commonType },
                    { StringResource.Get(15860), commonType },
                    { StringResource.Get(15580), commonType },
                    { StringResource.Get(15596), commonType },
                    { StringResource.Get(15612), commonType },
                    { StringResource.Get(15474), commonType },
                    { StringResource.Get(15708), commonType },
                    { StringResource.Get(15568), commonType }
                }
            };
        }

        /// <summary>
        /// 13 columns. The first three ids (15092, 15872, 15438) are the same in tables 3, 5 and 6.
        /// Four columns use otherType: ids 15896, 15932, 15944 and 15956.
        /// </summary>
        private DataTable CreateExportTable2()
        {
            var commonType = Type.GetType(StringResource.Get(15104));
            var otherType = Type.GetType(StringResource.Get(15806));
            return new DataTable
            {
                Columns =
                {
                    { StringResource.Get(15092), commonType },
                    { StringResource.Get(15872), commonType },
                    { StringResource.Get(15438), commonType },
                    { StringResource.Get(15884), commonType },
                    { StringResource.Get(15896), otherType },
                    { StringResource.Get(15908), commonType },
                    { StringResource.Get(15920), commonType },
                    { StringResource.Get(15932), otherType },
                    { StringResource.Get(15944), otherType },
                    { StringResource.Get(15956), otherType },
                    { StringResource.Get(15556), commonType },
                    { StringResource.Get(15972), commonType },
                    { StringResource.Get(15984), commonType }
                }
            };
        }

        /// <summary>
        /// 12 columns, close to table 2: it keeps the first five and last three ids, drops 15908,
        /// 15920 and 15956, and adds 15996 and 16008. Five columns use otherType, so 13 - 3 + 2 =
        /// 12 columns in all.
        /// </summary>
        private DataTable CreateExportTable3()
        {
            var commonType = Type.GetType(StringResource.Get(15104));
            var otherType = Type.GetType(StringResource.Get(15806));
            return new DataTable
            {
                Columns =
                {
                    { StringResource.Get(15092), commonType },
                    { StringResource.Get(15872), commonType },
                    { StringResource.Get(15438), commonType },
                    { StringResource.Get(15884), commonType },
                    { StringResource.Get(15896), otherType },
                    { StringResource.Get(15996), otherType },
                    { StringResource.Get(15932), otherType },
                    { StringResource.Get(15944), otherType },
                    { StringResource.Get(16008), otherType },
                    { StringResource.Get(15556), commonType },
                    { StringResource.Get(15972), commonType },
                    { StringResource.Get(15984), commonType }
                }
            };
        }

        /// <summary>
        /// Smallest layout: the shared first column with commonType, then two otherType columns.
        /// commonType is still resolved here because that first column needs it.
        /// </summary>
        private DataTable CreateExportTable4()
        {
            var commonType = Type.GetType(StringResource.Get(15104));
            var otherType = Type.GetType(StringResource.Get(15806));
            return new DataTable
            {
                Columns =
                {
                    { StringResource.Get(15092), commonType },
                    { StringResource.Get(16024), otherType },
                    { StringResource.Get(16036), otherType }
                }
            };
        }

        /// <summary>
        /// 7 columns: the three leading ids shared with tables 2, 3 and 6, two commonType columns,
        /// then two otherType columns.
        /// </summary>
        private DataTable CreateExportTable5()
        {
            var commonType = Type.GetType(StringResource.Get(15104));
            var otherType = Type.GetType(StringResource.Get(15806));
            return new DataTable
            {
                Columns =
                {
                    { StringResource.Get(15092), commonType },
                    { StringResource.Get(15872), commonType },
                    { StringResource.Get(15438), commonType },
                    { StringResource.Get(16048), commonType },
                    { StringResource.Get(16060), commonType },
                    { StringResource.Get(16072), otherType },
                    { StringResource.Get(16090), otherType }
                }
            };
        }

        /// <summary>
        /// 8 columns. Like table 5 it has 16060 and 16090, but 16108 takes the place of 16048,
        /// 16072 is absent and two commonType columns follow. That leaves 16090 as the only
        /// otherType column.
        /// </summary>
        private DataTable CreateExportTable6()
        {
            var commonType = Type.GetType(StringResource.Get(15104));
            var otherType = Type.GetType(StringResource.Get(15806));
            return new DataTable
            {
                Columns =
                {
                    { StringResource.Get(15092), commonType },
                    { StringResource.Get(15872), commonType },
                    { StringResource.Get(15438), commonType },
                    { StringResource.Get(16108), commonType },
                    { StringResource.Get(16060), commonType },
                    { StringResource.Get(16090), otherType },
                    { StringResource.Get(16120), commonType },
                    { StringResource.Get(16134), commonType }
                }
            };
        }
    }
}
