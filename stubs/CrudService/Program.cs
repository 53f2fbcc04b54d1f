// Stand-in for the CRUD query and write services; see CrudServiceApp.
CrudService.CrudServiceApp.Create(args).Run();
