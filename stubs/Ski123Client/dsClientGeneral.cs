// Stand-in for the typed DataSet dsClientGeneral of the Ski123Client library: the schedule's races.
using System;
using System.Data;

namespace Ski123Client
{
    public class dsClientGeneral : DataSet
    {
        public RacesDataTable Races { get; } = new RacesDataTable();

        public dsClientGeneral()
        {
            Tables.Add(Races);
        }

        public class RacesDataTable : TypedTableBase<RacesRow>
        {
            public DataColumn RaceIdColumn { get; }

            public RacesDataTable()
            {
                TableName = "Races";
                RaceIdColumn = Columns.Add("RaceId", typeof(string));
            }

            public RacesRow AddRacesRow(string raceId)
            {
                RacesRow row = (RacesRow)NewRow();
                row.RaceId = raceId;
                Rows.Add(row);
                return row;
            }

            protected override Type GetRowType() => typeof(RacesRow);

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) => new RacesRow(builder);
        }

        public class RacesRow : DataRow
        {
            internal RacesRow(DataRowBuilder builder) : base(builder) { }

            public string RaceId
            {
                get { return (string)this["RaceId"]; }
                set { this["RaceId"] = value; }
            }
        }
    }
}
