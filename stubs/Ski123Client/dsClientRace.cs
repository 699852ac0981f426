// Stand-in for the typed DataSet dsClientRace of the Ski123Client library: one race's participants,
// its rankings and each ranking's result list.
using System;
using System.Data;
using System.Xml.Linq;

namespace Ski123Client
{
    public class dsClientRace : DataSet
    {
        public ParticipantsDataTable Participants { get; } = new ParticipantsDataTable();

        public RankingsDataTable Rankings { get; } = new RankingsDataTable();

        public dsClientRace()
        {
            Tables.Add(Participants);
            Tables.Add(Rankings);
        }

        /// <summary>
        /// A race file: &lt;Race&gt; with &lt;Participant Id="" Bib=""/&gt; elements and &lt;Ranking Nr=""&gt;
        /// elements, each holding its results: &lt;Result Participant="" Score="" Diff="" Rank="" Order=""/&gt;.
        /// </summary>
        public static dsClientRace Load(string fileName)
        {
            dsClientRace race = new dsClientRace();
            XElement root = XDocument.Load(fileName).Root;
            foreach (XElement participant in root.Elements("Participant"))
                race.Participants.AddParticipantsRow((string)participant.Attribute("Id"), (int)participant.Attribute("Bib"));
            foreach (XElement ranking in root.Elements("Ranking"))
            {
                ResultListDataTable results = race.AddRanking((int)ranking.Attribute("Nr")).ResultTable;
                foreach (XElement result in ranking.Elements("Result"))
                    results.AddResultListRow((string)result.Attribute("Participant"), (string)result.Attribute("Score"), (string)result.Attribute("Diff"),
                        (string)result.Attribute("Rank"), (int)result.Attribute("Order"));
            }
            return race;
        }

        /// <summary>A ranking with an empty result list of its own.</summary>
        public RankingsRow AddRanking(int rankingNr)
        {
            ResultListDataTable results = new ResultListDataTable("Result" + rankingNr, Participants);
            Tables.Add(results);
            RankingsRow row = (RankingsRow)Rankings.NewRow();
            row.RankingNr = rankingNr;
            row.ResultTable = results;
            Rankings.Rows.Add(row);
            return row;
        }

        public class ParticipantsDataTable : TypedTableBase<ParticipantsRow>
        {
            public ParticipantsDataTable()
            {
                TableName = "Participants";
                PrimaryKey = new[] { Columns.Add("Id", typeof(string)) };
                Columns.Add("Bib", typeof(int));
            }

            public ParticipantsRow AddParticipantsRow(string id, int bib)
            {
                ParticipantsRow row = (ParticipantsRow)NewRow();
                row["Id"] = id;
                row["Bib"] = bib;
                Rows.Add(row);
                return row;
            }

            protected override Type GetRowType() => typeof(ParticipantsRow);

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) => new ParticipantsRow(builder);
        }

        public class ParticipantsRow : DataRow
        {
            internal ParticipantsRow(DataRowBuilder builder) : base(builder) { }

            public string Id => (string)this["Id"];

            public int Bib => (int)this["Bib"];
        }

        public class RankingsDataTable : TypedTableBase<RankingsRow>
        {
            public RankingsDataTable()
            {
                TableName = "Rankings";
                PrimaryKey = new[] { Columns.Add("RankingNr", typeof(int)) };
            }

            public int Count => Rows.Count;

            public RankingsRow this[int index] => (RankingsRow)Rows[index];

            public RankingsRow FindByRankingNr(int rankingNr) => (RankingsRow)Rows.Find(rankingNr);

            protected override Type GetRowType() => typeof(RankingsRow);

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) => new RankingsRow(builder);
        }

        public class RankingsRow : DataRow
        {
            internal RankingsRow(DataRowBuilder builder) : base(builder) { }

            public int RankingNr
            {
                get { return (int)this["RankingNr"]; }
                set { this["RankingNr"] = value; }
            }

            public ResultListDataTable ResultTable { get; internal set; }

            public ResultListRow get_Result(int index) => (ResultListRow)ResultTable.Rows[index];
        }

        public class ResultListDataTable : TypedTableBase<ResultListRow>
        {
            internal ParticipantsDataTable Participants { get; }

            internal ResultListDataTable(string name, ParticipantsDataTable participants)
            {
                TableName = name;
                Participants = participants;
                Columns.Add("ParticipantId", typeof(string));
                Columns.Add("Score", typeof(string));
                Columns.Add("Diff", typeof(string));
                Columns.Add("Rank", typeof(string));
                Columns.Add("Order", typeof(int));
            }

            public ResultListRow AddResultListRow(string participantId, string score, string diff, string rank, int order)
            {
                ResultListRow row = (ResultListRow)NewRow();
                row.ItemArray = new object[] { participantId, score, diff, rank, order };
                Rows.Add(row);
                return row;
            }

            protected override Type GetRowType() => typeof(ResultListRow);

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) => new ResultListRow(builder);
        }

        public class ResultListRow : DataRow
        {
            internal ResultListRow(DataRowBuilder builder) : base(builder) { }

            public ParticipantsRow Participant =>
                (ParticipantsRow)((ResultListDataTable)Table).Participants.Rows.Find(this["ParticipantId"]);

            public string Score => this["Score"] as string;

            public string Diff => this["Diff"] as string;

            public string Rank => this["Rank"] as string;

            public int Order => (int)this["Order"];
        }
    }
}
