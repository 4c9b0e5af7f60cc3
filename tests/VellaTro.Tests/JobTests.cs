/*
 * Tests VellaTro.exe end to end by running it under mono from the test output folder and reading
 * what it writes to standard output and standard error. The process tests check three things: an
 * export copies the report into the -e folder and prints an export block, a missing report prints
 * an app error block and saves nothing, and a missing -e option gives only the parser's message.
 * The last two tests call JSBridge directly to check resource reading and export saving. Output
 * folders come from NewFolder, a fresh GUID-named temp directory.
 */
using System;
using System.Diagnostics;
using System.IO;
using VellaTro;
using Xunit;

public class JobTests
{
    static string StartupPath = AppDomain.CurrentDomain.BaseDirectory;

    static string NewFolder()
    {
        string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        return folder;
    }

    static Process Run(string arguments)
    {
        ProcessStartInfo info = new ProcessStartInfo("mono", "VellaTro.exe " + arguments);
        info.WorkingDirectory = StartupPath;
        info.UseShellExecute = false;
        info.RedirectStandardOutput = true;
        info.RedirectStandardError = true;
        Process process = Process.Start(info);
        // After a 60-second limit the test fails instead of hanging if the program does not quit
        // by itself.
        Assert.True(process.WaitForExit(60000), "VellaTro.exe did not exit by itself");
        return process;
    }

    [Fact]
    public void ExportSavesTheReportAndPrintsTheList()
    {
        string name = Guid.NewGuid().ToString("N") + ".ozr";
        // These are arbitrary bytes, and the assertion below only needs the saved copy to match
        // them byte for byte.
        byte[] report = { 79, 90, 0, 1, 255 };
        File.WriteAllBytes(Path.Combine(StartupPath, name), report);
        string folder = NewFolder();

        string output = Run("-f viewer -s " + name + " -t token -e " + folder).StandardOutput.ReadToEnd();

        Assert.Equal(report, File.ReadAllBytes(Path.Combine(folder, name)));
        // The lines between the tags must match exactly, including the literal 1 and noname and a
        // backslash-joined path.
        Assert.Contains("<oz export dlg>\n1\n" + folder + "\nnoname\n1\n" + folder + "\\" + name + "\n</oz export dlg>", output);
    }

    [Fact]
    public void MissingReportPrintsTheErrorAndSavesNothing()
    {
        string name = Guid.NewGuid().ToString("N") + ".ozr";
        string folder = NewFolder();

        string output = Run("-f viewer -s " + name + " -t token -e " + folder).StandardOutput.ReadToEnd();

        // The error text before the name is free, but the line must end with the report name and
        // no file may be saved.
        Assert.Matches("<oz app error>\n[^<]*" + name + "\n</oz app error>", output);
        Assert.Empty(Directory.GetFiles(folder));
    }

    [Fact]
    public void MissingOptionGivesTheParserErrorOnly()
    {
        Process process = Run("-f viewer -s none.ozr -t token");

        Assert.Equal("", process.StandardOutput.ReadToEnd());
        Assert.Contains("Required option 'e, exportpath' is missing", process.StandardError.ReadToEnd());
    }

    [Fact]
    public void ResourceIsReadWhileAnotherHoldsItOpen()
    {
        string path = Path.Combine(NewFolder(), "held.ozr");
        File.WriteAllBytes(path, new byte[] { 1, 2 });
        JSBridge bridge = new JSBridge(new OZCommandLineInfo());

        using (File.OpenRead(path))
        {
            // AQI= is the Base64 of the bytes 1 and 2, and the open handle makes the bridge read a
            // file that another stream holds for reading.
            Assert.Equal("AQI=", bridge.getOZResource_local("file://" + path));
        }
    }

    [Fact]
    public void ExportKeepsNamesInsideTheFolderInOrder()
    {
        string folder = NewFolder();
        JSBridge bridge = new JSBridge(new OZCommandLineInfo { m_strExportPath = folder });
        StringWriter console = new StringWriter();
        TextWriter standardOutput = Console.Out;
        // The console is redirected so the printed export block can be checked, and it is restored
        // in finally so later tests write to the real output.
        Console.SetOut(console);
        try
        {
            // A name that climbs out of the folder with ..\ must not be written beside it, as the
            // first assertion checks.
            bridge.saveExport("..\\" + Path.GetFileName(folder) + "-out.ozr", "AQI=");
            bridge.saveExport("b.ozr", "AQI=");
            bridge.saveExport("a.ozr", "AwQ=");
            bridge.saveExportEnd();
        }
        finally
        {
            Console.SetOut(standardOutput);
        }

        Assert.False(File.Exists(folder + "-out.ozr"));
        Assert.Equal(new byte[] { 3, 4 }, File.ReadAllBytes(Path.Combine(folder, "a.ozr")));
        // Only b.ozr and a.ozr are listed, in call order and joined by |, and saveExportEnd closes
        // the block.
        Assert.Contains("\n" + folder + "\\b.ozr|" + folder + "\\a.ozr\n</oz export dlg>", console.ToString());
    }
}
