// Stand-in for the phone platform: the short example that starts EltaLix headless, prints what the
// first screen holds and any dialog, and exits.
using EltaLix.Host;

var host = new PhoneHost().Start();
var shell = host.Shell;

Console.WriteLine("Flyout: " + string.Join(", ", shell.Items.Where(i => i.IsVisible).Select(i => i.Title)));
Console.WriteLine("Current page: " + shell.CurrentItem.Title);
Console.WriteLine("Footer: " + shell.FindByName<Label>("BottomText").Text);
return 0;
