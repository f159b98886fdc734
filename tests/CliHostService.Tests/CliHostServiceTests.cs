/*
 * Tests the CLI host end to end by launching the built executable under mono with one switch, then
 * checking its exit code, standard output and standard error text; one test calls
 * HostCommon.ReadLine directly instead. Refusals are matched against the two fixed messages below,
 * so any change to the program's wording must be made here too. The install test passes a
 * temporary file path through an environment variable, inspects the lines written to it, then
 * deletes the folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

public class CliHostServiceTests
{
    const string ConfigurationFailure = "CLI Host configuration is unavailable. Check administrator access and the installation.";
    const string ServiceFailure = "CLI Host service operation failed. Check administrator access and installation requirements.";

    // Runs bin/CliHostService.exe under mono, as a user does, and returns its exit code and output.
    static (int code, string output, string error) Run(string arguments, string scmFile = null)
    {
        // Climbs five levels from the test output directory to the repository's bin folder, so
        // this depends on the build output layout.
        string exe = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "..", "bin", "CliHostService.exe"));
        // The executable path is quoted so that spaces in it survive, and the arguments are
        // appended as they are.
        var info = new ProcessStartInfo("mono", "\"" + exe + "\" " + arguments) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
        if (scmFile != null) info.EnvironmentVariables["SCM_STANDIN_FILE"] = scmFile;
        using (var process = Process.Start(info))
        {
            // Standard error is drained asynchronously while standard output is read, so the child
            // cannot block on a full pipe.
            var error = process.StandardError.ReadToEndAsync();
            string output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            return (process.ExitCode, output, error.Result);
        }
    }

    [Fact]
    public void SelfTestPassesBothChecks()
    {
        var (code, output, _) = Run("--self-test");
        Assert.Equal(0, code);
        Assert.Contains("CLI config guard self-test passed: DPAPI round trip and field boundary; no production configuration accessed.", output);
        Assert.Contains("Service/configuration boundary self-test passed; no service installed or started.", output);
    }

    [Fact]
    public void PathsPrintsDataFolderAndServiceName()
    {
        var (code, output, _) = Run("--paths");
        Assert.Equal(0, code);
        // Output must be one JSON object with exactly these keys in this order, with a dataDir
        // value ending in that folder name; trailing whitespace is allowed.
        Assert.Matches("^\\{\"dataDir\":\"[^\"]*Screen2Screen CLI Host\",\"service\":\"Screen2ScreenCliHost\"\\}\\s*$", output);
    }

    [Fact]
    public void ConfiguredIsFalseWhenNothingIsStored()
    {
        var (code, output, _) = Run("--configured");
        Assert.Equal(0, code);
        Assert.Equal("false", output.Trim());
    }

    [Fact]
    public void UnknownArgumentAndForeignFieldAreRefused()
    {
        var unknown = Run("--unknown");
        Assert.Equal(1, unknown.code);
        Assert.Equal(ServiceFailure, unknown.error.Trim());
        // A field name that leaves its folder is refused with the configuration message, not the
        // service one.
        var outside = Run("--read ../outside");
        Assert.Equal(1, outside.code);
        Assert.Equal(ConfigurationFailure, outside.error.Trim());
    }

    [Fact]
    public void InstallRegistersServiceWithRestartActionsOnce()
    {
        string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        try
        {
            string file = Path.Combine(folder, "scm.txt");
            Assert.Equal(0, Run("--install", file).code);
            string text = File.ReadAllText(file);
            Assert.Contains("service\tname=Screen2ScreenCliHost\t", text);
            Assert.Contains("\ttype=16\tstart=2\t", text);
            Assert.Contains("failure\tname=Screen2ScreenCliHost\treset=60\tactions=1:2000 1:2000 1:2000\n", text);
            // A second install against the same file must fail, proving that registration happens
            // only once.
            var second = Run("--install", file);
            Assert.Equal(1, second.code);
            Assert.Equal(ServiceFailure, second.error.Trim());
        }
        finally { Directory.Delete(folder, true); }
    }

    [Fact]
    public void ReadLineFollowsItsLineRules()
    {
        // The carriage return is dropped rather than ending a line, so "a\rb\n" yields "ab", then
        // "" for the empty line, then null at the end.
        var reader = new StringReader("a\rb\n\n");
        Assert.Equal("ab", HostCommon.ReadLine(reader));
        Assert.Equal("", HostCommon.ReadLine(reader));
        Assert.Null(HostCommon.ReadLine(reader));
        // 65,537 characters with no newline exceed the 64 KiB limit.
        Assert.Throws<InvalidDataException>(() => HostCommon.ReadLine(new StringReader(new string('x', 64 * 1024 + 1))));
    }
}
