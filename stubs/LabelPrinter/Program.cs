// Stand-in for the store's network label printer: listens on 127.0.0.1, port 9100 or the one given.
var printer = new EltaLix.LabelPrinter.LabelPrinter(args.Length > 0 ? int.Parse(args[0]) : 9100);
Console.WriteLine($"Label printer listening on 127.0.0.1:{printer.Port}");
await Task.Delay(Timeout.Infinite);
