// Stand-in for the app's REST backend: starts the in-memory server built by ServerApp.
ServerApp.Build(args).Run();
