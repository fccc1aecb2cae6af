// Stands in for the phone's user: reads commands from standard input, one a line, and prints the screen after each.
using System.Globalization;
using Firebase.RemoteConfig;
using Microsoft.Maui.Devices.Sensors;
using Phone;

var dataFolder = Path.Combine(Path.GetTempPath(), "pelritia-phone");
var options = new PhoneOptions();
for (var i = 0; i + 1 < args.Length; i += 2)
{
	switch (args[i])
	{
		case "--data":
			dataFolder = args[i + 1];
			break;
		case "--location":
			var latLng = args[i + 1].Split(',').Select(n => double.Parse(n, CultureInfo.InvariantCulture)).ToArray();
			options.Location = new Location(latLng[0], latLng[1]);
			break;
		case "--photo":
			options.PhotoFile = args[i + 1];
			break;
		case "--remote":
			// key=value, or [property=value]key=value for a value published under a user property's condition.
			var remote = args[i + 1];
			var at = remote.IndexOf('=', remote.StartsWith('[') ? remote.IndexOf(']') : 0);
			FirebaseRemoteConfig.RemoteValues[remote[..at]] = remote[(at + 1)..];
			break;
	}
}

// The screen goes to standard output; what the app itself writes to the console is its log, as logcat, on standard error.
var screen = Console.Out;
Console.SetOut(Console.Error);
using var phone = PhoneHost.Start(dataFolder, options);
screen.Write(phone.Show());
while (Console.ReadLine() is { } line && line.Trim() != "quit")
	screen.Write(phone.Command(line));
