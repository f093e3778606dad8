// Stand-in for the locker server, which is not in this repository: see Servidor.cs.
TalveNor.Servidor.Servidor.Crear(args).Run();
