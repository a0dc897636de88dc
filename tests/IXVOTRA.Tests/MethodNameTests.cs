/*
 * Cross-checks, by reading source text rather than types, that the client and the back end agree
 * on request and topic names. Scan turns each path into its .cs files when it is a folder, or into
 * the file itself otherwise. It drops lines that begin with //, and yields every regex match on
 * the remaining lines. The first test compares the client's calls and the back end's handler
 * registrations with the tab-separated table. The second test requires every topic the client
 * subscribes to to be named in a publishing source file.
 */
using System.Text.RegularExpressions;
using IXVOTRA.Common.Enum;

namespace IXVOTRA.Tests
{
    /// <summary>
    /// Client (003) and back end (014) name each request and topic by the same enum member, read from
    /// the sources as text; Data/call-handler.tsv is the call → handler table.
    /// </summary>
    public class MethodNameTests
    {
        /// <summary>
        /// Resolved once when the class is first used; if FindRoot throws there, the tests see a
        /// TypeInitializationException.
        /// </summary>
        static readonly string Root = FindRoot();

        static string FindRoot()
        {
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (dir != null && !File.Exists(Path.Combine(dir.FullName, "IXVOTRA.sln"))) dir = dir.Parent;
            return dir?.FullName ?? throw new DirectoryNotFoundException("IXVOTRA.sln");
        }

        /// <summary>
        /// Matching runs line by line, so a pattern must fit on one source line. Only whole-line
        /// comments are skipped; a trailing // comment is still scanned.
        /// </summary>
        static IEnumerable<Match> Scan(string pattern, params string[] paths) =>
            paths.SelectMany(p => Directory.Exists(Path.Combine(Root, p))
                    ? Directory.GetFiles(Path.Combine(Root, p), "*.cs", SearchOption.AllDirectories)
                    : new[] { Path.Combine(Root, p) })
                .SelectMany(f => File.ReadAllLines(f).Where(l => !l.TrimStart().StartsWith("//")))
                .SelectMany(l => Regex.Matches(l, pattern));

        [Fact]
        public void EveryCallHasItsHandlerAsTheTableSays()
        {
            // An optional generic argument and an optional cast parenthesis are allowed:
            // SendAndReceive<Foo>((MethodName.GetX captures GetX.
            var calls = Scan(@"SendAndReceive(?:<\w+>)?\(\s*\(?MethodName\.(\w+)",
                "003_IXVOTRANngClient/src/API", "003_IXVOTRANngClient/src/ScreenCheckAPI.cs")
                .Select(m => m.Groups[1].Value).ToHashSet();
            // ToDictionary throws on a duplicate key, so each MethodName may be registered with
            // only one handler.
            var handlers = Scan(@"RegisterMessageHandler\(MethodName\.(\w+)\s*,\s*(\w+)\)", "014_IXVOTRABLLNngService/src")
                .ToDictionary(m => m.Groups[1].Value, m => m.Groups[2].Value);
            // Row columns are client side, method name and handler, with "-" for none; lines
            // starting with # are skipped.
            var table = File.ReadAllLines(Path.Combine(Root, "tests/IXVOTRA.Tests/Data/call-handler.tsv"))
                .Where(l => !l.StartsWith('#')).Select(l => l.Split('\t')).ToList();

            // Every scraped name must still be a member of the enum, so a renamed or removed
            // member fails here.
            Assert.All(calls.Concat(handlers.Keys), n => Assert.True(Enum.IsDefined(typeof(MethodName), n), n));
            // Distinct is needed because a method name may appear on several rows of the table.
            Assert.Equal(calls.Order(), table.Where(r => r[0] != "-").Select(r => r[1]).Distinct().Order());
            Assert.Equal(handlers.Keys.Order(), table.Where(r => r[2] != "-").Select(r => r[1]).Distinct().Order());
            foreach (var r in table)
            {
                // A row marked without a handler must still have none; any other row must name
                // exactly the registered handler.
                if (r[2] == "-") Assert.False(handlers.ContainsKey(r[1]), $"{r[1]} now has a handler: update the table");
                else Assert.Equal(r[2], handlers[r[1]]);
            }
        }

        [Fact]
        public void TopicsSubscribedByTheClientArePublished()
        {
            // Only subscriptions registered in ClientManager count as subscribed.
            var subscribed = Scan(@"RegisterMessageHandler\(Topic\.(\w+)", "003_IXVOTRANngClient/src/ClientManager.cs")
                .Select(m => m.Groups[1].Value).ToHashSet();
            // Any mention of Topic.X in these three files counts as published, not only a publish
            // call.
            var published = Scan(@"Topic\.(\w+)", "014_IXVOTRABLLNngService/src/ControllerPubService.cs",
                "014_IXVOTRABLLNngService/src/SystemPubService.cs", "014_IXVOTRABLLNngService/src/RepService.cs")
                .Select(m => m.Groups[1].Value).ToHashSet();

            Assert.NotEmpty(subscribed);
            Assert.All(published, t => Assert.True(Enum.IsDefined(typeof(Topic), t), t));
            // The back end may publish more than the client listens to; only a subscribed topic
            // that is never published fails.
            Assert.Empty(subscribed.Except(published));
        }
    }
}
