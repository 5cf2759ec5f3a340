// The view models write ALiteDB.CRUD: the storage namespace by its last name.
global using ALiteDB = Zennetro.Service.ALiteDB;
