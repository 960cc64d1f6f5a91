// Stand-in for the HtmlDiff.Net library: marks the words that changed between two HTML texts
// with <del> and <ins>, using DiffPlex for the word diff. Tags are kept as they are.
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using DiffPlex;
using DiffPlex.Chunkers;

namespace HtmlDiff
{
    public static class HtmlDiff
    {
        private static readonly Regex Tokens = new Regex(@"<[^>]*>|&\w+;|\w+|\s+|.", RegexOptions.Compiled);

        public static string Execute(string oldText, string newText)
        {
            var chunker = new CustomFunctionChunker(s => Tokens.Matches(s).Cast<Match>().Select(m => m.Value).ToArray());
            var diff = Differ.Instance.CreateDiffs(oldText ?? "", newText ?? "", false, false, chunker);
            var html = new StringBuilder();
            var oldPos = 0;
            foreach (var block in diff.DiffBlocks)
            {
                for (; oldPos < block.DeleteStartA; oldPos++) html.Append(diff.PiecesOld[oldPos]);
                Mark(html, "del", diff.PiecesOld.Skip(block.DeleteStartA).Take(block.DeleteCountA));
                Mark(html, "ins", diff.PiecesNew.Skip(block.InsertStartB).Take(block.InsertCountB));
                oldPos = block.DeleteStartA + block.DeleteCountA;
            }
            for (; oldPos < diff.PiecesOld.Length; oldPos++) html.Append(diff.PiecesOld[oldPos]);
            return html.ToString();
        }

        /// <summary>
        /// Wraps each run of text between tags; the tags themselves are written unmarked.
        /// </summary>
        private static void Mark(StringBuilder html, string tag, System.Collections.Generic.IEnumerable<string> pieces)
        {
            var run = new StringBuilder();
            foreach (var piece in pieces)
            {
                if (piece.Length > 1 && piece.StartsWith("<"))
                {
                    Flush(html, tag, run);
                    html.Append(piece);
                }
                else run.Append(piece);
            }
            Flush(html, tag, run);
        }

        private static void Flush(StringBuilder html, string tag, StringBuilder run)
        {
            html.Append(run.ToString().Trim().Length > 0 ? $"<{tag}>{run}</{tag}>" : run.ToString());
            run.Clear();
        }
    }
}
