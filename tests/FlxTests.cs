/*
 * Runs the program as a separate dotnet process in a fresh temporary directory, then checks its
 * exit code, its output streams and the files it writes. Most tests build their configuration by
 * text replacements on Config. Exit codes follow ProgramReturnCode: 0 for success, 1 for a
 * warning, 2 for an error and 3 for a fatal failure.
 */
using System.Diagnostics;
using System.Reflection;
using System.Text;
using System.Xml.Linq;
using Xunit;

public class FlxTests : IDisposable
{
    /// <summary>
    /// Path of the program assembly, read from the test assembly's metadata entry keyed flx; First
    /// throws when that entry is missing.
    /// </summary>
    static readonly string Flx = typeof(FlxTests).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().First(a => a.Key == "flx").Value;

    /// <summary>
    /// Comma-delimited in.csv into out.xml with dataset d and table r; columns a and b take fields
    /// 1 and 2 by their order.
    /// </summary>
    const string Config = @"<configuration>
  <output name=""out.xml""/>
  <dataset name=""d""/>
  <table name=""r""/>
  <input name=""in.csv"" delimiter=""comma""/>
  <column name=""a""/><column name=""b""/>
</configuration>";

    /// <summary>
    /// xUnit builds a new instance for each test, so each test gets its own directory, which
    /// Dispose deletes along with everything in it.
    /// </summary>
    readonly string dir = Directory.CreateTempSubdirectory("flx").FullName;

    public void Dispose() => Directory.Delete(dir, true);

    /// <summary>
    /// Defaults to UTF-8 without a byte-order mark, which matches the reader's UTF-8 default.
    /// </summary>
    void Write(string name, string text, Encoding encoding = null) => File.WriteAllText(Path.Combine(dir, name), text, encoding ?? new UTF8Encoding(false));

    string Read(string name) => File.ReadAllText(Path.Combine(dir, name));

    (int Code, string Out, string Err) Run(params string[] args)
    {
        var start = new ProcessStartInfo("dotnet") { WorkingDirectory = dir, RedirectStandardOutput = true, RedirectStandardError = true };
        start.ArgumentList.Add(Flx);
        foreach (string a in args) start.ArgumentList.Add(a);
        using var p = Process.Start(start);
        // Standard error is drained asynchronously while standard output is read, so a full pipe
        // cannot block the child process.
        var err = p.StandardError.ReadToEndAsync();
        string output = p.StandardOutput.ReadToEnd();
        p.WaitForExit();
        return (p.ExitCode, output, err.Result);
    }

    // Rows of the output XML as "a=1,b=2;a=3,b=4"
    string Rows(string name = "out.xml") => string.Join(";", XDocument.Load(Path.Combine(dir, name)).Root.Elements()
        .Select(r => string.Join(",", r.Elements().Select(e => e.Name + "=" + e.Value))));

    [Fact]
    public void HelpPrintsHelpText()
    {
        foreach (var args in new[] { new string[0], new[] { "-h" }, new[] { "--help" } })
        {
            var r = Run(args);
            Assert.Equal(0, r.Code);
            Assert.Contains("-c|--config Filename", r.Out);
            Assert.Contains("Copyright (c) VELLERO", r.Out);
        }
    }

    [Fact]
    public void DelimitedFileToXml()
    {
        // Column a reads field 3 by its position; b has no position, so it reads field 2 as the
        // second column.
        Write("cfg.xml", Config.Replace(@"delimiter=""comma""", @"delimiter=""semicolon"" textqualifier=""double-quote"" encoding=""iso-8859-1""")
            .Replace(@"name=""out.xml""", @"name=""out.xml"" encoding=""utf-16""")
            .Replace(@"<column name=""a""/>", @"<column name=""a"" position=""3""/>")
            .Replace("</configuration>", @"<constant name=""src"" value=""file""/></configuration>"));
        // The line splits into x, Köln; "DE" and y: the qualified field keeps its semicolon, and
        // each doubled quote becomes one.
        Write("in.csv", "x;\"K\u00f6ln; \"\"DE\"\"\";y\n", Encoding.Latin1);

        var r = Run("-c", "cfg.xml");

        Assert.Equal(0, r.Code);
        // The utf-16 output is checked through its little-endian byte-order mark FF FE.
        Assert.Equal(new byte[] { 0xFF, 0xFE }, File.ReadAllBytes(Path.Combine(dir, "out.xml")).Take(2));
        // Constant src follows the configured columns and gets its value as the column default,
        // because rows set only the configured columns.
        Assert.Equal("a=y,b=K\u00f6ln; \"DE\",src=file", Rows());
    }

    [Fact]
    public void FixedFileToXml()
    {
        Write("cfg.xml", @"<configuration><input name=""in.txt"" type=""fixed""/><output name=""out.xml""/><dataset name=""d""/><table name=""r""/>
<column name=""a"" positionstart=""1"" positionend=""3""/><column name=""b"" positionstart=""4"" positionend=""9""/><column name=""c"" positionstart=""12"" positionend=""15""/></configuration>");
        // In AB1 hello x, b takes characters 4 to 9 and trims " hello", and c starts at 12, past
        // the end of the 11-character line, so it is empty; in CD2 hi, b stops at the end of the
        // line.
        Write("in.txt", "AB1 hello x\nCD2 hi\n");

        Assert.Equal(0, Run("-c", "cfg.xml").Code);
        Assert.Equal("a=AB1,b=hello,c=;a=CD2,b=hi,c=", Rows());
    }

    [Fact]
    public void RowChoice()
    {
        // Skipping two top rows and one bottom row leaves 1,2, an empty line that is dropped, and
        // 3,4.
        Write("cfg.xml", Config.Replace(@"delimiter=""comma""", @"delimiter=""comma"" skiptoprows=""2"" skipbottomrows=""1"""));
        Write("in.csv", "h,1\nh,2\n1,2\n\n3,4\nt,1\n");
        Assert.Equal(0, Run("-c", "cfg.xml").Code);
        Assert.Equal("a=1,b=2;a=3,b=4", Rows());

        Write("cfg.xml", Config.Replace(@"delimiter=""comma""", @"delimiter=""comma"" startat=""BEGIN"" endat=""END"""));
        // The first BEGIN only starts the data and is not kept; the second BEGIN becomes a row
        // with an empty b, and END,x stops reading before 5,6.
        Write("in.csv", "h,1\nBEGIN\n1,2\nBEGIN\nEND,x\n5,6\nEND\n");
        Assert.Equal(0, Run("-c", "cfg.xml").Code);
        Assert.Equal("a=1,b=2;a=BEGIN,b=", Rows());
    }

    [Fact]
    public void StylesheetFromConfigOrSwitch()
    {
        // The output method is text, so out.xml holds the {0} prefix followed by column a of each
        // row.
        const string Xsl = @"<xsl:stylesheet version=""1.0"" xmlns:xsl=""http://www.w3.org/1999/XSL/Transform""><xsl:output method=""text""/>
<xsl:template match=""/"">{0}<xsl:for-each select=""d/r""><xsl:value-of select=""a""/></xsl:for-each></xsl:template></xsl:stylesheet>";
        Write("cfg.xml", Config.Replace("</configuration>", @"<stylesheet name=""one.xsl""/></configuration>"));
        Write("one.xsl", string.Format(Xsl, "one:"));
        Write("two.xsl", string.Format(Xsl, "two:"));
        Write("in.csv", "1,2\n3,4\n");

        Assert.Equal(0, Run("-c", "cfg.xml").Code);
        Assert.Equal("one:13", Read("out.xml"));
        Assert.Equal(0, Run("-c", "cfg.xml", "-s", "two.xsl").Code);
        Assert.Equal("two:13", Read("out.xml"));
    }

    [Fact]
    public void SwitchesOverrideConfigAndParametersFillNames()
    {
        Write("cfg.xml", Config.Replace("</configuration>", @"<constant name=""c"" value=""{day}-{n}""/></configuration>"));
        Write("in_mon.csv", "1,2\n");

        // -i, -o and -l replace the configured names, and {day} and {n} are filled from parameters
        // given in both short and long switch forms.
        var r = Run("-c", "cfg.xml", "-i", "in_{day}.csv", "-o", "out_{day}.xml", "-l", "log_{n}.txt", "-p1", "day", "-v1", "mon", "--parameter2", "n", "--value2", "7");

        Assert.Equal(0, r.Code);
        Assert.False(File.Exists(Path.Combine(dir, "out.xml")));
        Assert.Equal("a=1,b=2,c=mon-7", Rows("out_mon.xml"));
        // The log name took the value of parameter 2, and the log records the parameter
        // assignment.
        Assert.Contains("Config.\"day\"=\"mon\"", Read("log_7.txt"));
    }

    [Fact]
    public void FunctionInValueRunsPlugIn()
    {
        Write("cfg.xml", Config);
        Write("in.csv", "1,2\n");

        // The value runs the Now function plug-in and its result becomes the parameter; -v prints
        // progress to standard output.
        var r = Run("-c", "cfg.xml", "-o", "out_{day}.xml", "-p1", "day", "-v1", "@Now('yyyyMMdd')", "-v");

        Assert.Equal(0, r.Code);
        string today = DateTime.Now.ToString("yyyyMMdd");
        Assert.Contains("Config.\"day\"=\"" + today + "\"", r.Out);
        Assert.True(File.Exists(Path.Combine(dir, "out_" + today + ".xml")));
    }

    [Fact]
    public void UnknownFunctionIsAnError()
    {
        Write("cfg.xml", Config);

        var r = Run("-c", "cfg.xml", "-p1", "day", "-v1", "@Nope()");

        Assert.Equal(2, r.Code);
        Assert.Contains("Unable to run the function", r.Err);
    }

    [Fact]
    public void LogfileAndVerboseShowProgressAndErrors()
    {
        Write("cfg.xml", Config);
        Write("in.csv", "1,2\n");
        // Each progress line must appear both on standard output, through -v, and in the log.
        string[] lines = { "Start of Program - flx", "Config.\"p\"=\"x\"", "Creating DataGrid output 'out.xml' from 'cfg.xml'", "Reading the input file", "Writing the XML DataGrid", "End Of Program - flx" };

        var r = Run("-c", "cfg.xml", "-l", "log.txt", "-v", "-p1", "p", "-v1", "x");

        Assert.Equal(0, r.Code);
        foreach (string line in lines)
        {
            Assert.Contains(line, r.Out);
            // Logfile writes a timestamp, then the type, then the message, so the type with a
            // space on each side marks where the message starts.
            Assert.Contains(" NORMAL " + line, Read("log.txt"));
        }

        // The log is appended to, so these errors follow the lines from the successful run.
        Write("cfg.xml", Config.Replace(@"<dataset name=""d""/>", ""));
        Assert.Equal(2, Run("-c", "cfg.xml", "-l", "log.txt").Code);
        Assert.Contains(" ERROR Missing a dataset name.", Read("log.txt"));
        Assert.Contains(" ERROR File creation was not successful.", Read("log.txt"));
    }

    [Fact]
    public void CommandLineErrors()
    {
        Write("cfg.xml", Config);
        Write("x.xsl", "<x/>");
        // Each case must exit with 2 and name its problem on standard error. Parsing stops at the
        // first bad argument, so with -x first the duplicate -c goes unreported.
        var cases = new (string[] Args, string Text)[]
        {
            (new[] { "-c", "cfg.xml", "-c", "cfg.xml" }, "duplicate switch '-c'"),
            (new[] { "-c", "cfg.xml", "-p1x", "a" }, "unrecognized switch '-p1x'"),
            (new[] { "-x", "-c", "cfg.xml", "-c", "cfg.xml" }, "unrecognized switch '-x'"),
            (new[] { "-c", "cfg.xml", "stray" }, "Missing a switch before a command line value."),
            (new[] { "-v" }, "Missing one mandatory command line parameter"),
            (new[] { "-c" }, "No Config file reference."),
            (new[] { "-c", "nope.xml" }, "Unable to locate the configuration file 'nope.xml'."),
            (new[] { "-c", "cfg.xml", "-i", "nope.csv" }, "Unable to locate 'nope.csv'."),
            (new[] { "-c", "cfg.xml", "-s", "nope.xsl" }, "Unable to locate the stylesheet 'nope.xsl'."),
            (new[] { "-c", "cfg.xml", "-p0", "a", "-p1", "b", "-v1", "c" }, "Program requires at least 1 parameter."),
            (new[] { "-c", "cfg.xml", "-p2", "b", "-v2", "c" }, "Missing a parameter name."),
            (new[] { "-c", "cfg.xml", "-p1", "b" }, "Missing a parameter value."),
        };
        foreach (var c in cases)
        {
            var r = Run(c.Args);
            Assert.Equal(2, r.Code);
            Assert.Contains(c.Text, r.Err);
        }
    }

    [Fact]
    public void ConfigurationErrors()
    {
        Write("in.csv", "1,2\n");
        // Each case swaps one piece of Config; From must match it exactly, including the newline
        // and indent in the multi-line case.
        var cases = new (string From, string To, string Text)[]
        {
            ("<dataset", "<extra/><dataset", "Invalid configuration XML tag 'extra'."),
            (@"<table name=""r""", @"<table name=""r"" size=""1""", "Invalid configuration XML attribute 'size' in tag 'table'."),
            (@"delimiter=""comma""", @"delimiter=""comma"" skiptoprows=""0""", "Invalid skiptoprows value '0' in configuration XML tag 'input'."),
            (@"<input name=""in.csv"" delimiter=""comma""/>", "", "Missing the input file name."),
            (@"name=""in.csv""", @"name=""nope.csv""", "Unable to locate 'nope.csv'."),
            (@"delimiter=""comma""", "", "Missing delimiter value"),
            (@"<output name=""out.xml""/>", "", "Missing the output file name."),
            (@"<dataset name=""d""/>", "", "Missing a dataset name."),
            (@"<table name=""r""/>", "", "Missing a data table name."),
            (@"<column name=""a""/><column name=""b""/>", "", "Missing column definitions."),
            (@"<column name=""a""/>", @"<column position=""1""/>", "Missing a column name."),
            (@"delimiter=""comma""", @"type=""fixed""", "Missing Start Position"),
            (@"delimiter=""comma""/>
  <column name=""a""/><column name=""b""/>", @"type=""fixed""/><column name=""c"" positionstart=""1""/>", "Missing End Position"),
        };
        foreach (var c in cases)
        {
            Write("cfg.xml", Config.Replace(c.From, c.To));
            var r = Run("-c", "cfg.xml");
            Assert.Equal(2, r.Code);
            Assert.Contains(c.Text, r.Err);
            Assert.Contains("File creation was not successful.", r.Err);
        }
    }

    [Fact]
    public void EmptyInputWarnsAndBrokenConfigIsFatal()
    {
        Write("cfg.xml", Config);
        // The file holds only empty lines, which are all dropped, so no rows are read and the run
        // ends with warning code 1.
        Write("in.csv", "\n\n");
        var r = Run("-c", "cfg.xml", "-v");
        Assert.Equal(1, r.Code);
        Assert.Contains("The text file was empty.", r.Err);

        // Truncated XML that cannot be parsed gives the fatal code 3.
        Write("cfg.xml", "<configuration><input");
        Assert.Equal(3, Run("-c", "cfg.xml").Code);
    }

    [Fact]
    public void DelimitedFieldRules()
    {
        Write("cfg.xml", Config.Replace(@"delimiter=""comma""", @"delimiter=""||"" textqualifier=""single-quote""")
            .Replace("</configuration>", @"<column name=""c""/></configuration>"));
        // 'a||b' keeps the delimiter inside its qualifiers, 'it''s' becomes it's, the empty line
        // is dropped, and c, with no third field, is empty in both rows.
        Write("in.csv", "'a||b'||'it''s'\n\n1||2\n");

        Assert.Equal(0, Run("-c", "cfg.xml").Code);
        Assert.Equal("a=a||b,b=it's,c=;a=1,b=2,c=", Rows());
    }
}
