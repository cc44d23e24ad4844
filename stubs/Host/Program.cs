// Stands in for a person with the phone: starts the app on the host (PhoneHost) and turns typed lines into touches.
//   dotnet run --project stubs/Host -- [--host http://127.0.0.1:5080] [--data <folder>] [--camera <folder>]
//          [--permission Granted|Denied] [--offline] [--dark] [--version 3.0.0.0]
using System;
using System.Collections.Generic;
using Plugin.Permissions.Abstractions;

namespace QuadaFen.Host
{
    public static class Program
    {
        const string Help = @"commands:
  tap <name or text>            tap a button, image button, check box, switch, toolbar item, tab, list row (List#2), link...
                                (tap outside: beside an open popup)
  type <name> <text>            type into an entry, editor, search bar, date/time picker or web input (quote a name with spaces)
  pick <name> <item>            choose an item of a picker or web select
  back                          the back button
  scroll <list> | refresh <list>  scroll a list to its end | pull it to refresh
  sleep | resume                the app goes to the background | comes back
  push <OpenPage> <WorkOrderID> [title]   open a push notification (OpenPage: WOBeforeDispatchDetail, WOBeforeExecutionDetail)
  network on|off                the phone's network
  show                          print the screen
  quit
a control without a name is known by its kind and number on the page, as show prints it (entry2, picker1, refresh1)
--permission Granted|Denied answers the app's permission prompts and sets the phone's ""allow notifications""";

        public static int Main(string[] args)
        {
            var options = new PhoneOptions();
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--host":
                        options.Host = args[++i];
                        break;
                    case "--data":
                        options.DataFolder = args[++i];
                        break;
                    case "--camera":
                        options.CameraFolder = args[++i];
                        break;
                    case "--permission":
                        options.Permission = Enum.Parse<PermissionStatus>(args[++i], true);
                        break;
                    case "--offline":
                        options.Offline = true;
                        break;
                    case "--dark":
                        options.DarkSystemTheme = true;
                        break;
                    case "--version":
                        options.Version = args[++i];
                        break;
                    default:
                        Console.Error.WriteLine("unknown option " + args[i]);
                        Console.Error.WriteLine("options: --host URL --data FOLDER --camera FOLDER --permission Granted|Denied --offline --dark --version X.Y.Z.W");
                        return 2;
                }
            }

            using var phone = PhoneHost.Start(options);
            Console.WriteLine("type help for the commands");
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                var words = Split(line);
                if (words.Count == 0)
                {
                    continue;
                }
                string Rest(int from) => string.Join(" ", words.GetRange(from, Math.Max(0, words.Count - from)));
                try
                {
                    switch (words[0].ToLowerInvariant())
                    {
                        case "tap":
                            phone.Tap(Rest(1));
                            break;
                        case "type":
                            phone.Type(words[1], Rest(2));
                            break;
                        case "pick":
                            phone.Pick(words[1], Rest(2));
                            break;
                        case "back":
                            phone.Back();
                            break;
                        case "scroll":
                            phone.Scroll(Rest(1));
                            break;
                        case "refresh":
                            phone.Refresh(Rest(1));
                            break;
                        case "sleep":
                            phone.Sleep();
                            break;
                        case "resume":
                            phone.Resume();
                            break;
                        case "push":
                            phone.OpenPush(words[1], words[2], words.Count > 3 ? Rest(3) : "Work order");
                            break;
                        case "network":
                            phone.Network(words.Count < 2 || words[1] != "off");
                            break;
                        case "show":
                        case "page":
                            phone.Show();
                            break;
                        case "quit":
                        case "exit":
                            return 0;
                        default:
                            Console.WriteLine(Help);
                            break;
                    }
                }
                catch (Exception ex) when (ex is InvalidOperationException || ex is ArgumentException || ex is FormatException)
                {
                    phone.Print("! " + ex.Message);
                }
            }
            return 0;
        }

        /// <summary>Words of a line; "double quotes" keep spaces in one word.</summary>
        static List<string> Split(string line)
        {
            var words = new List<string>();
            for (int i = 0; i < line.Length;)
            {
                if (char.IsWhiteSpace(line[i]))
                {
                    i++;
                    continue;
                }
                int end;
                if (line[i] == '"')
                {
                    end = line.IndexOf('"', i + 1);
                    end = end < 0 ? line.Length : end;
                    words.Add(line.Substring(i + 1, end - i - 1));
                    i = end + 1;
                    continue;
                }
                end = i;
                while (end < line.Length && !char.IsWhiteSpace(line[end]))
                {
                    end++;
                }
                words.Add(line.Substring(i, end - i));
                i = end;
            }
            return words;
        }
    }
}
