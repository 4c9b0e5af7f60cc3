/*
 * Declares four required options, each with a short and long switch, which the CommandLine
 * library's parser fills from the program arguments.
 */
using CommandLine;

public class OZCommandLineOptions
{
    [Option('f', "file", Required = true)]
    public string cmd_file { get; set; }

    [Option('s', "string", Required = true)]
    public string cmd_string { get; set; }

    [Option('t', "token", Required = true)]
    public string cmd_token { get; set; }

    [Option('e', "exportpath", Required = true)]
    public string cmd_exportpath { get; set; }
}
