// Stand-in for the store's REST server: starts it on http://127.0.0.1:5080 (--urls changes it),
// seeded from store.json beside it or from a .json file named on the command line.
var dataFile = args.FirstOrDefault(a => a.EndsWith(".json")) ?? Path.Combine(AppContext.BaseDirectory, "store.json");
EltaLix.StoreServer.StoreServerApp.Create(dataFile, args.Where(a => !a.EndsWith(".json")).ToArray()).Run();
