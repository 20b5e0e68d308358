/*
 * Holds a grid of three statistics rows for files, bytes and sent data, each labeled from a
 * resource string. Each row carries string cells for its counts and percent, and Clear resets
 * every cell in all three rows to a dash.
 */
namespace GarneVio.Client.Wpf.Views.Details
{
    #region Using Directives

    using System.Collections.Generic;

    using GarneVio.Resources;

    #endregion Using Directives

    public class DetailViewGrid
    {
        public DetailViewGrid()
        {
            // The cells stay null until Clear is called, because the constructor only sets the row
            // labels.
            Files = new Line(ResourceStrings.GetString("BPFILES"));
            Bytes = new Line(ResourceStrings.GetString("BPBYTES"));
            Send = new Line(ResourceStrings.GetString("BPSENT"));
        }

        public Line Bytes { get; set; }

        public Line Files { get; set; }

        public Line Send { get; set; }

        /// <summary>
        /// Builds a new list on every read from whatever rows the properties hold at that moment,
        /// in the order files, bytes, sent.
        /// </summary>
        public List<Line> View
        {
            get
            {
                return new List<Line> { Files, Bytes, Send };
            }
        }

        public void Clear()
        {
            Files.Clear();
            Bytes.Clear();
            Send.Clear();
        }

        public class Line
        {
            private const string Separator = "-";

            public Line(string name)
            {
                Name = name;
            }

            public string Done { get; set; }

            public string Full { get; set; }

            public string NoNeed { get; set; }

            public string Patch { get; set; }

            public string Percent { get; set; }

            public string Skipped { get; set; }

            public string Total { get; set; }

            protected string Name { get; set; }

            public void Clear()
            {
                Full = Separator;
                Patch = Separator;
                NoNeed = Separator;
                Skipped = Separator;
                Done = Separator;
                Total = Separator;
                Percent = Separator;
            }

            /// <summary>
            /// Returns the label, so a list or grid that displays the row object shows the row
            /// name.
            /// </summary>
            public override string ToString()
            {
                return Name;
            }
        }
    }
}
