/*
 * Packs a SolidWorks model and its referenced files into one destination using SolidWorks Pack and
 * Go, driven from the command line. Main reads positional arguments from the raw process command
 * line to get the input path and the optional destination, and parses named options with
 * CommandLineParser. It starts SolidWorks in the background, opens the model read-only and
 * configures a Pack and Go set. It saves that set and reports each file whose save status is
 * nonzero on standard error, setting a nonzero exit code.
 */
using CommandLine;
using System;
using System.IO;
using System.Runtime.InteropServices;
using Xarial.XCad.SolidWorks;
using Xarial.XCad.SolidWorks.Enums;
using Xarial.XCad.Enums;
using Xarial.XCad.Documents.Enums;
using SolidWorks.Interop.sldworks;
using Xarial.XCad.Extensions;
using Xarial.XCad.SolidWorks.Documents;
using Xarial.XCad.Documents.Exceptions;
using Xarial.XCad.Documents;

namespace model_reader
{
    class Program
    {
        /// <summary>
        /// Named options bound by CommandLineParser, with their defaults applied when a flag is
        /// absent.
        /// </summary>
        public class Options
        {
            [Option('v', "verbose", Required = false, HelpText = "Set output to verbose messages.", Default = true)]
            public bool Verbose { get; set; }

            [Option('f', "flatten", Required = false, HelpText = "Flatten to one folder", Default = true)]
            public bool Flatten { get; set; }

            [Option("configuration", Required = false, HelpText = "Set the Model Configuration to be used, default = Default", Default ="Default")]
            public string configuration { get; set; }

            [Option("type" , Required = false, HelpText = "None", Default = 2)]
            public int type { get; set; }
        }


        static void Main(string[] args)
        {
            var parser = new Parser(config => config.HelpWriter = Console.Out);
            // Unlike args, this array includes the executable path at index 0, so a length of 1
            // means no user arguments and cmdArgs[1] is the first user argument.
            string[] cmdArgs = System.Environment.GetCommandLineArgs();
            if (cmdArgs.Length == 1)
            {
                Console.WriteLine("Need at least one argument : Input path");
            }
            else if (cmdArgs.Length == 2 && cmdArgs[1] == "help")
            {
                // Reached only when the sole argument is exactly "help"; parsing "--help" with a
                // parser whose HelpWriter is Console.Out prints the generated option help.
                Parser.Default.ParseArguments<Options>(args)
                .WithParsed<Options>(o =>
                {
                    parser = new Parser(config => config.HelpWriter = Console.Out);
                    parser.ParseArguments<Options>(new[] { "--help" });
                    Console.WriteLine("--");
                });
            }


            else
            {
                // The using block disposes the SolidWorks application instance when Main leaves
                // this branch, including on the early return below.
                using (var app = SwApplicationFactory.Create(SwVersion_e.Sw2020, ApplicationState_e.Background))
                {
                    ModelDoc2 swModel = default(ModelDoc2);
                    ModelDocExtension swModelExt = default(ModelDocExtension);

                    //Get parameters
                    string outputFile = "";
                    string filePath = "";
                    string configuration = "Default";
                    int type = 1;

                    bool flatten = true;
                    bool verbose = true;

                    // The lambda runs only on a successful parse; otherwise the locals keep their
                    // initial values, so type stays 1 rather than the option default of 2.
                    Parser.Default.ParseArguments<Options>(args)
                        .WithParsed<Options>(o =>
                        {
                            type = o.type;
                            verbose = o.Verbose;
                            flatten = o.Flatten;
                            configuration = o.configuration;
                        });
                    switch (cmdArgs.Length)
                    {
                        case 1:
                            Console.WriteLine("Need at least one argument : Input path");
                            return;
                        case 2:
                            filePath = cmdArgs[1];
                            // With one argument the destination is derived from the input, for
                            // example C:\m\part.sldasm gives C:\m\part_bom_.xlsx.
                            outputFile = Path.Combine(new FileInfo(filePath).Directory.FullName, Path.GetFileNameWithoutExtension(filePath) + "_bom_.xlsx");
                            break;
                        case int n when n > 2:
                            filePath = cmdArgs[1];
                            outputFile =  cmdArgs[2];
                            break;
                    }

                    Console.WriteLine($"Pack {filePath} to {outputFile} ");

                    // Opens read-only through xCAD, then unwraps the native IModelDoc2 because
                    // Pack and Go is only reachable through the native ModelDocExtension.
                    IModelDoc2 swNativeModel = ((ISwDocument)app.Documents.Open(filePath, DocumentState_e.ReadOnly)).Model;
                    swModel = (ModelDoc2)swNativeModel;
                    swModelExt = swModel.Extension;
                    if (verbose == true)
                    {
                        Console.WriteLine("Config {0}", configuration);
                        Console.WriteLine("type {0}", type);
                    }

                    Configuration swConfiguration;
                    ConfigurationManager swConfMgr = swModel.ConfigurationManager;


                    // The name printed comes from the opened document's active configuration.
                    swConfiguration = swConfMgr.ActiveConfiguration;
                    String swConfigName = swConfiguration.Name;
                    Console.WriteLine("Open Config {0}", swConfigName);

                    PackAndGo swPackAndGo = null;

                    swPackAndGo = swModelExt.GetPackAndGo();
                    swPackAndGo.IncludeDrawings = true;
                    swPackAndGo.IncludeSimulationResults = true;
                    swPackAndGo.IncludeToolboxComponents = true;

                    bool status = false;
                    int[] statuses = null;
                    int s = 0;

                    int statusesCount = 0;
                    //INPUT FILES
                    status = swPackAndGo.SetSaveToName(true, outputFile);
                    swPackAndGo.FlattenToSingleFolder = true;
                    // The source names come back as an object wrapping a string array, and it is
                    // indexed below with the same positions as the save statuses.
                    status = swPackAndGo.GetDocumentSaveToNames(out object fileNamesArray, out object desFileNamesArray);


                    // INPUT_DES
                    s = 0;
                    while (s <= (statusesCount - 1))
                    {
                        s = s + 1;
                    }

                    // SavePackAndGo returns one status per document in the set, where 0 means
                    // success.
                    statuses = (int[])swModelExt.SavePackAndGo(swPackAndGo);
                    for (s = 0; s < statuses.Length; s++)
                    {
                        if (statuses[s] != 0)
                        {
                            // A failure is reported and marks the process as failed, but the loop
                            // continues so every failing file is listed.
                            Console.Error.WriteLine("Pack and Go failed for {0}, status {1}", ((string[])fileNamesArray)[s], statuses[s]);
                            System.Environment.ExitCode = 1;
                        }
                    }
                    // Closes SolidWorks explicitly before the using block disposes the application
                    // object.
                    app.Close();
                }
            }
        }
    }
}
