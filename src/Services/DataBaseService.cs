using CommunityToolkit.Mvvm.Messaging;
using SQLite;
using ZenreDor.Models;
using ZenreDor.Utils;


namespace ZenreDor.Services;

public class DataBaseService : IDataBaseService
{
    SQLiteAsyncConnection db;
    readonly SemaphoreSlim initLock = new(1, 1);
    /// <summary>
    /// Opens the connection and creates the tables on the first call only. Every public method
    /// awaits this before touching db, so callers never have to open the database themselves.
    /// Concurrent first calls wait until the first one has created the tables.
    /// </summary>
    private async Task Init()
    {
        await initLock.WaitAsync();
        try
        {
            if (db != null)
            {
                return;
            }

            var databasePath = Path.Combine(FileSystem.AppDataDirectory, "ZenreDor.db");
            // DateTime columns are stored as ticks, so values written and read through this connection
            // keep full precision.
            db = new SQLiteAsyncConnection(databasePath, storeDateTimeAsTicks: true);

            // CreateTableAsync creates a missing table and adds columns for new model properties, so
            // it is safe to run on each app start.
            await db.CreateTableAsync<Parametro>().ConfigureAwait(false);
            await db.CreateTableAsync<Articulo>().ConfigureAwait(false);
            await db.CreateTableAsync<ConteoCab>().ConfigureAwait(false);
            await db.CreateTableAsync<Deposito>().ConfigureAwait(false);
            await db.CreateTableAsync<DepositoEmp>().ConfigureAwait(false);
            await db.CreateTableAsync<Empresa>().ConfigureAwait(false);
            await db.CreateTableAsync<Tarea>().ConfigureAwait(false);
            await db.CreateTableAsync<TareaLectura>().ConfigureAwait(false);
            await db.CreateTableAsync<TareaSerie>().ConfigureAwait(false);
            await db.CreateTableAsync<Equipo>().ConfigureAwait(false);
            await db.CreateTableAsync<ArtBarra>().ConfigureAwait(false);
            await db.CreateTableAsync<TareaTipo>().ConfigureAwait(false);
        }
        finally
        {
            initLock.Release();
        }
    }

    #region Clear Database

    /// <summary>
    /// Clear all entries in client local database.
    /// </summary>
    public async Task ClearDB()
    {
        await Init();
        await db.DeleteAllAsync<Empresa>().ConfigureAwait(false);
        await db.DeleteAllAsync<Deposito>().ConfigureAwait(false);
        await db.DeleteAllAsync<DepositoEmp>().ConfigureAwait(false);
        await db.DeleteAllAsync<Equipo>().ConfigureAwait(false);
        await db.DeleteAllAsync<Parametro>().ConfigureAwait(false);
        await db.DeleteAllAsync<TareaTipo>().ConfigureAwait(false);
        await db.DeleteAllAsync<Articulo>().ConfigureAwait(false);
        await db.DeleteAllAsync<ConteoCab>().ConfigureAwait(false);
        await db.DeleteAllAsync<Tarea>().ConfigureAwait(false);
        await db.DeleteAllAsync<TareaLectura>().ConfigureAwait(false);
        await db.DeleteAllAsync<TareaSerie>().ConfigureAwait(false);
        await db.DeleteAllAsync<ArtBarra>().ConfigureAwait(false);
    }

    /// <summary>
    /// Clear configuration items (all except items, barcode and inventory count tables).
    /// </summary>
    public async Task ClearConfigDB()
    {
        // Tasks, readings and serials are kept along with items, barcodes and counts, so work in
        // progress survives a configuration reload.
        await Init();
        await db.DeleteAllAsync<Empresa>().ConfigureAwait(false);
        await db.DeleteAllAsync<Deposito>().ConfigureAwait(false);
        await db.DeleteAllAsync<DepositoEmp>().ConfigureAwait(false);
        await db.DeleteAllAsync<Equipo>().ConfigureAwait(false);
        await db.DeleteAllAsync<Parametro>().ConfigureAwait(false);
        await db.DeleteAllAsync<TareaTipo>().ConfigureAwait(false);
    }

    /// <summary>
    /// Clear items and barcode tables.
    /// </summary>
    public async Task ClearItemListDB()
    {
        await Init();
        await db.DeleteAllAsync<Articulo>().ConfigureAwait(false);
        await db.DeleteAllAsync<ArtBarra>().ConfigureAwait(false);
    }

    /// <summary>
    /// Clear ConteoCab table.
    /// </summary>
    public async Task ClearInventoryCountListDB()
    {
        await Init();
        await db.DeleteAllAsync<ConteoCab>().ConfigureAwait(false);
    }
    #endregion

    #region Insert

    /// <summary>
    /// Insert an specific model in the local database.
    /// </summary>
    /// <typeparam name="T">Type of model that will be inserted in local database.</typeparam>
    /// <param name="model">Item to be inserted.</param>
    public async Task Insert<T>(T model)
    {
        await Init();
        await db.InsertAsync(model);
    }

    /// <summary>
    /// Insert a list of items in a specific table.
    /// </summary>
    /// <typeparam name="T">Type of the item in the list.</typeparam>
    /// <param name="models">List of items that will be inserted in local database.</param>
    public async Task Insert<T>(List<T> models)
    {
        await Init();
        await db.InsertAllAsync(models);
    }

    /// <summary>
    /// Insert the new entries in ConteoCab table and delete the ones no longer on the server.
    /// </summary>
    /// <param name="models">List of ConteoCab items.</param>
    public async Task InsertOnlyNews(List<ConteoCab> models)
    {
        // Brings the local counts in line with the server list in two passes: first it removes
        // counts that have disappeared, then it adds the new ones. An empty models list removes
        // every local count that can be removed.
        await Init();

        // Get inventory count list from database.
        var items = await db.Table<ConteoCab>().ToListAsync();
        if (items != null && items.Any())
        {
            foreach (var item in items)
            {
                // Counts are matched by IdConteoVs, the server-side id, not by the local task id.
                var found = models.FirstOrDefault(d => d.IdConteoVs == item.IdConteoVs);

                // If not found, it was deleted on the server. Delete the database entry too.
                if (found == null)
                {
                    // A task that already has readings cannot be deleted.
                    var lectura = await db.Table<TareaLectura>().Where(d => d.IdTarea == item.IdTarea).ToListAsync();

                    // IdTarea 0 means no task was ever started for this count, so it can go.
                    // Otherwise only the TareaLectura rows are checked here, and any such row
                    // keeps the count.
                    if (item.IdTarea == 0 || !lectura.Any())
                        await db.DeleteAsync(item);
                }
            }
        }

        foreach (var model in models)
        {
            // Counts already stored are left as they are. Their comment is not prefixed again and
            // their IdTarea link is kept.
            var found = await db.Table<ConteoCab>().FirstOrDefaultAsync(d => d.IdConteoVs == model.IdConteoVs);
            if (found == null)
            {
                // The prefix is written only when the row is inserted. For example, with warehouse
                // 3 and comment "Ciclico" the stored comment is "[Dep:3] Ciclico". If no warehouse
                // was ever saved, -1 is used.
                var wh = Preferences.Get("IdWarehouse", -1);
                model.Comentario = $"[Dep:{wh}] {model.Comentario}";
                await db.InsertAsync(model);
            }
        }
    }
    #endregion

    #region Update

    /// <summary>
    /// Update an specific model in the local database.
    /// </summary>
    /// <typeparam name="T">Type of model that will be updated in local database.</typeparam>
    /// <param name="model">Type of model.</param>
    public async Task Update<T>(T model)
    {
        await Init();
        await db.UpdateAsync(model);
    }

    /// <summary>
    /// Update a list of items in a specific table.
    /// </summary>
    /// <typeparam name="T">Type of item in the list.</typeparam>
    /// <param name="models">List of items that will be updated in local database.</param>
    public async Task Update<T>(List<T> models)
    {
        await Init();
        await db.UpdateAllAsync(models);
    }
    #endregion

    #region Delete

    /// <summary>
    /// Delete an specific row in a local databse table.
    /// </summary>
    /// <typeparam name="T">Type of model stored in the table.</typeparam>
    /// <param name="model">Model that wants to be deleted.</param>
    public async Task Delete<T>(T model)
    {
        await Init();
        await db.DeleteAsync(model);
    }

    public async Task DeleteInventoryCountAndRelatedTask(int idTarea, bool deleteConteoCab)
    {
        await Init();
        // Delete task
        var task = await db.Table<Tarea>().FirstOrDefaultAsync(d => d.IdTarea == idTarea);
        if (task != null)
        {
            await db.DeleteAsync(task);
            var taskDetail = await db.Table<TareaLectura>().Where(d => d.IdTarea == idTarea).ToListAsync();
            if (taskDetail != null)
            {
                foreach (var td in taskDetail)
                    await db.DeleteAsync(td);
            }
            foreach (var ts in await db.Table<TareaSerie>().Where(d => d.IdTarea == idTarea).ToListAsync())
                await db.DeleteAsync(ts);
        }

        // With deleteConteoCab false, the count header stays, so the same count can be started
        // again with a new task.
        if (deleteConteoCab)
        {
            // Delete inventory count
            var item = await db.Table<ConteoCab>().FirstOrDefaultAsync(d => d.IdTarea == idTarea);
            if (item != null)
                await db.DeleteAsync(item);
        }
    }
    #endregion

    public async Task BorrarConteo(int idConteo)
    {
        await Init();
        // Delete inventory count
        var item = await db.Table<ConteoCab>().FirstOrDefaultAsync(d => d.IdConteoVs == idConteo);
        if (item != null)
            await db.DeleteAsync(item);
    }

    /// <summary>
    /// Get the very first register in the item list, only for tests.
    /// </summary>
    /// <returns>An item in the item list.</returns>
    public async Task<Articulo> GetItem()
    {
        await Init();
        var query = db.Table<Articulo>();
        return await query.FirstOrDefaultAsync();
    }

    /// <summary>
    /// Get the list of companies from local database.
    /// </summary>
    /// <returns>List of companies.</returns>
    public async Task<IEnumerable<Empresa>> GetCompanyList()
    {
        await Init();
        return await db.Table<Empresa>().ToListAsync();
    }

    /// <summary>
    /// Get the list of warehouses from local database.
    /// </summary>
    /// <returns>List of warehouses.</returns>
    public async Task<IEnumerable<Deposito>> GetWarehouseList()
    {
        await Init();
        return await db.Table<Deposito>().ToListAsync();
    }

    /// <summary>
    /// Get companies equal warehouses list from local database.
    /// </summary>
    /// <returns>List of companies equal warehouses.</returns>
    public async Task<IEnumerable<DepositoEmp>> GetCompanyWarehouseList()
    {
        await Init();
        return await db.Table<DepositoEmp>().ToListAsync();
    }

    /// <summary>
    /// Get task type list from local database.
    /// </summary>
    /// <returns>List of task type.</returns>
    public async Task<IEnumerable<TareaTipo>> GetTaskTypeList()
    {
        await Init();
        // Task type 1 is left out. GetTaskList applies the same filter to tasks with IdTipo 1,
        // which are listed through GetInventoryCountList.
        return await db.Table<TareaTipo>().Where(d => d.Id != 1).ToListAsync();
    }

    /// <summary>
    /// Get an specific company equal warehouse based on company Id and warehouse id from local database.
    /// </summary>
    /// <param name="idCompany">Company Id</param>
    /// <param name="idWarehouse">Warehouse Id</param>
    /// <returns>An specific company equal warehouse</returns>
    public async Task<DepositoEmp> GetCompanyWarehouseByCompanyAndWarehouseId(int idCompany, int idWarehouse)
    {
        await Init();
        return await db.Table<DepositoEmp>().FirstOrDefaultAsync(d => (d.IdEmpresa == idCompany) && (d.IdDeposito == idWarehouse));
    }

    /// <summary>
    /// Get the list of equipments from local database.
    /// </summary>
    /// <returns>List of equipments</returns>
    public async Task<IEnumerable<Equipo>> GetEquipmentList()
    {
        await Init();
        return await db.Table<Equipo>().ToListAsync();
    }

    /// <summary>
    /// Get the list of items from local database.
    /// </summary>
    /// <returns>List of items</returns>
    public async Task<IEnumerable<Articulo>> GetItemList()
    {
        await Init();
        return await db.Table<Articulo>().ToListAsync();
    }

    /// <summary>
    /// Get the count of items from local database.
    /// </summary>
    /// <returns>Number of items</returns>
    public async Task<int> GetItemListCount()
    {
        await Init();
        return db.Table<Articulo>().CountAsync().Result;
    }

    /// <summary>
    /// Get an specific item by using the Item Id from the local database.
    /// </summary>
    /// <param name="id">Item id</param>
    /// <returns>An specific item.</returns>
    public async Task<Articulo> GetItemById(string id, bool findInBarCodeTable)
    {
        await Init();
        // A barcode is tried first. If it is not in ArtBarra, id is then looked up as an item id.
        // If the barcode exists but its item does not, the result is null with no fallback.
        if (findInBarCodeTable)
        {
            // Find this barCode in the barCode table.
            // Then, find it in Item list.
            var barCode = await db.Table<ArtBarra>().FirstOrDefaultAsync(e => e.Barra == id);
            if (barCode != null)
                return await db.Table<Articulo>().FirstOrDefaultAsync(e => e.IdArticulo == barCode.Articulo);
        }

        return await db.Table<Articulo>().FirstOrDefaultAsync(e => e.IdArticulo == id);
    }

    /// <summary>
    /// Get an specific barcode by using the Item barcode from the local database.
    /// </summary>
    /// <param name="id">barcode</param>
    /// <returns>An specific barcode.</returns>
    public async Task<ArtBarra> GetBarCodeById(string id)
    {
        await Init();
        return await db.Table<ArtBarra>().FirstOrDefaultAsync(e => e.Barra == id);
    }

    /// <summary>
    /// Get the count of barcodes from local database.
    /// </summary>
    /// <returns>Number of barcodes</returns>
    public async Task<int> GetBarCodeCount()
    {
        await Init();
        return db.Table<ArtBarra>().CountAsync().Result;
    }

    /// <summary>
    /// Get the information of an specific company from local database.
    /// </summary>
    /// <param name="id">Company Id</param>
    /// <returns>An specific company.</returns>
    public async Task<Empresa> GetCompanyById(int id)
    {
        await Init();
        return await db.Table<Empresa>().FirstOrDefaultAsync(e => e.IdEmpresa == id);
    }

    /// <summary>
    /// Get the information of an specific warehouse from local database.
    /// </summary>
    /// <param name="id">Warehouse Id</param>
    /// <returns>An specific warehouse.</returns>
    public async Task<Deposito> GetWarehouseById(int id)
    {
        await Init();
        return await db.Table<Deposito>().FirstOrDefaultAsync(d => d.IdDeposito == id);
    }

    /// <summary>
    /// Get a parameter value from local database based on indicated Id.
    /// </summary>
    /// <param name="id">Id to search.</param>
    /// <returns>The string value from local database. If value string has own format (ejem: "1,5,0)
    /// then split it to retrieve the value.</returns>
    public async Task<Parametro> GetParameterById(int id)
    {
        await Init();
        var item = await db.Table<Parametro>().FirstOrDefaultAsync(d => d.IdParametro == id);
        if (item != null)
        {
            // Valor can hold a comma-separated triple. For example, "1,5,0" gives InitialPos 5 and
            // Count 0, and the first field is not read. With fewer than three fields, or with a
            // field that does not parse, the matching property keeps its default.
            if (!string.IsNullOrEmpty(item.Valor))
            {
                string[] split = item.Valor.Split(',');
                if (split.Length >= 3)
                {
                    if (int.TryParse(split[1], out int value))
                        item.InitialPos = value;

                    if (int.TryParse(split[2], out value))
                        item.Count = value;
                }
            }
        }

        return item;
    }

    /// <summary>
    /// Get the list of all inventory counts and result recolection.
    /// </summary>
    /// <returns>A list of inventory counts.</returns>
    public async Task<IEnumerable<ConteoCab>> GetInventoryCountList()
    {
        // Lecturas is the number of serials plus the sum of the quantity readings, both matched by
        // IdTarea. For example, 2 serials and readings of 3 and 4 give 9.
        await Init();

        // Get inventory count list from local database.
        var items = await db.Table<ConteoCab>().ToListAsync();

        // Fill out the items 'Lecturas' field from local database.
        if (items != null && items.Any())
        {
            foreach (var item in items)
            {
                // Get a list of series.
                var ts = await db.Table<TareaSerie>().Where(ts => ts.IdTarea == item.IdTarea).ToListAsync();
                if (ts != null && ts.Any())
                    item.Lecturas = ts.Count;

                // Add a list of qty.
                var tl = await db.Table<TareaLectura>().Where(tl => tl.IdTarea == item.IdTarea).ToListAsync();
                if (tl != null && tl.Any())
                {
                    foreach (var val in tl)
                        item.Lecturas += (int)val.Lectura;
                }
            }
        }

        return items;
    }

    /// <summary>
    /// Get an inventory count based on the task id.
    /// </summary>
    /// <param name="taskId">The id of the task.</param>
    /// <returns>A specified inventory count based on the task id.</returns>
    public async Task<ConteoCab> GetInventoryCountByTaskId(int taskId)
    {
        await Init();
        return await db.Table<ConteoCab>().FirstOrDefaultAsync(d => d.IdTarea == taskId);
    }

    /// <summary>
    /// Get a Task based on task id.
    /// </summary>
    /// <param name="taskId">The id of the task.</param>
    /// <returns>A specified task based on the task id.</returns>
    public async Task<Tarea> GetTaskByTaskId(int taskId)
    {
        await Init();
        return await db.Table<Tarea>().FirstOrDefaultAsync(d => d.IdTarea == taskId);
    }

    /// <summary>
    /// With ConLecturas false, the whole task list is returned as soon as any task exists. With
    /// true, the whole list is returned if at least one task has serials or readings. In every
    /// other case the result is null, so callers test for null rather than for an empty list.
    /// </summary>
    public async Task<IList<Tarea>> HayTareasOtrosDep(bool ConLecturas)
    {
        await Init();
        // Get task list from local database.
        var tareas = await db.Table<Tarea>().ToListAsync();
        if (tareas != null && tareas.Any())
        {
            foreach (var item in tareas)
            {
                if (!ConLecturas)
                    return tareas;

                // Get a list of series
                var series = await db.Table<TareaSerie>().Where(ts => ts.IdTarea == item.IdTarea).ToListAsync();
                var lect = await db.Table<TareaLectura>().Where(tl => tl.IdTarea == item.IdTarea).ToListAsync();
                if ((series != null && series.Any()) || (lect != null && lect.Any()))
                    return tareas;
            }
        }
        else
            return null;

        return null;
    }
    /// <summary>
    /// Get the list of all tasks and result recolection, exclude inventory count from the list.
    /// </summary>
    /// <returns>A list of tareas.</returns>
    public async Task<IEnumerable<Tarea>> GetTaskList()
    {
        await Init();

        // Get task list from local database.
        var items = await db.Table<Tarea>().Where(d => d.IdTipo != 1).ToListAsync();
        if (items != null && items.Any())
        {
            foreach (var item in items)
            {
                // Fill out the items 'TareaTipo' field from local database.
                var tt = await db.Table<TareaTipo>().FirstOrDefaultAsync(d => d.Id == item.IdTipo);
                if (tt != null)
                    item.TareaTipo = tt.Descripcion;

                // Fill out the items 'Lecturas' field from local database.
                // Get a list of series
                var ts = await db.Table<TareaSerie>().Where(ts => ts.IdTarea == item.IdTarea).ToListAsync();
                // Same total as for counts: each serial counts as one unit, and each reading adds
                // its quantity truncated to int.
                if (ts != null && ts.Any())
                    item.Lecturas = ts.Count;

                // Add a list of qty.
                var tl = await db.Table<TareaLectura>().Where(tl => tl.IdTarea == item.IdTarea).ToListAsync();
                if (tl != null && tl.Any())
                {
                    foreach (var val in tl)
                        item.Lecturas += (int)val.Lectura;
                }
            }
        }

        return items;
    }

    /// <summary>
    /// Get a task "Read" from database.
    /// It is the sum of all readings.
    /// </summary>
    /// <param name="taskId">The Id of the task.</param>
    /// <param name="ItemId">The Id of the item.</param>
    /// <returns>Specific reading in the task.</returns>
    public async Task<TareaLectura> GetReadTaskByTaskIdAndItemId(int taskId, string ItemId)
    {
        await Init();
        // Returns the first row matching both the task and the item. No summing happens in this
        // query.
        return await db.Table<TareaLectura>().FirstOrDefaultAsync(d => d.IdTarea == taskId && d.IdArticulo == ItemId);
    }

    /// <summary>
    /// Get an specific serial number in the task.
    /// </summary>
    /// <param name="taskId">The Id of the task.</param>
    /// <param name="ItemId">The Id of the item.</param>
    /// <param name="serialNumber">The serial number to be found.</param>
    /// <returns>Returns an specific serial number in the task.</returns>
    public async Task<TareaSerie> GetSerialTaskByTaskIdAndItemId(int taskId, string ItemId, string serialNumber)
    {
        await Init();
        return await db.Table<TareaSerie>().FirstOrDefaultAsync(d => d.IdTarea == taskId && d.IdArticulo == ItemId && d.Serie == serialNumber);
    }

    /// <summary>
    /// Get all readings in a specified task.
    /// </summary>
    /// <param name="taskId">The Id of the task.</param>
    /// <returns>All the specified task readings</returns>
    public async Task<IEnumerable<TareaLectura>> GetReadTaskListByTaskId(int taskId)
    {
        await Init();
        return await db.Table<TareaLectura>().Where(d => d.IdTarea == taskId).ToListAsync();
    }

    /// <summary>
    /// Get all serials in a specified task.
    /// </summary>
    /// <param name="taskId">The Id of the task.</param>
    /// <returns>All the specified task serial numbers.</returns>
    public async Task<IEnumerable<TareaSerie>> GetSerialTaskListByTaskId(int taskId)
    {
        await Init();
        return await db.Table<TareaSerie>().Where(d => d.IdTarea == taskId).ToListAsync();
    }

    /// <summary>
    /// Get the total number of items (qtty+serials)
    /// </summary>
    /// <returns>Number of items</returns>
    public async Task<int> GetTotalInventoryCountByTaskId(int taskId)
    {
        await Init();
        // The total is 0 when the task has neither serials nor readings. For example, 1 serial
        // plus readings of 2 and 5 gives 8.
        int result = 0;

        var ts = await db.Table<TareaSerie>().Where(d => d.IdTarea == taskId).ToListAsync();
        if (ts != null && ts.Any())
            result = ts.Count;

        var tl = await db.Table<TareaLectura>().Where(d => d.IdTarea == taskId).ToListAsync();
        if (tl != null && tl.Any())
        {
            foreach (var item in tl)
                result += (int)item.Lectura;
        }

        return result;
    }

    /// <summary>
    /// Enviar todas las tareas, lecturas, series y conteos al servidor como respaldo.
    /// </summary>
    public async Task GrabarRespaldo()
    {
        // Sends four separate batches, in this order: tasks, readings, serials, counts. Each batch
        // is one API call. A failing batch shows an alert and the next batch is still sent, so the
        // server can end up with only some of the batches.
        await Init();

        // Recuperar todas las tareas en la tabla Tarea.
        var tareaDB = await db.Table<Tarea>().ToListAsync();
        if (tareaDB != null && tareaDB.Any())
        {
            // Extraer los campos necesarios para guardar los datos en la tabla de respaldo.
            var respaldo = new List<TareaRespaldo>();

            foreach (var tarea in tareaDB)
            {
                // One line per task in the form
                // T;IdTarea;TareaTipo;IdConteoVs;IdTipo;IdEmpresa;IdDeposito, for example
                // "T;5;Conteo;12;1;2;3". Fields are joined as they are, and a null field becomes
                // an empty field.
                TareaRespaldo tr = new()
                {
                    Dato =
                            "T;" + tarea.IdTarea
                          + ";" + tarea.TareaTipo
                          + ";" + tarea.IdConteoVs
                          + ";" + tarea.IdTipo
                          + ";" + tarea.IdEmpresa
                          + ";" + tarea.IdDeposito
                };

                respaldo.Add(tr);
            }

            // Llamar al Api para guardar los datos.
            var error = await ApiService.GrabarTareaRespaldo(respaldo);
            // Either null or "0" is taken as success. Any other text is shown to the user along
            // with the message.
            if (error != null && error != "0")
            {
                await BaseToast.ShowAlert("Error al Respaldar " + error);
            }
        }

        // Recuperar todas las lecturas en la tabla TareaLectura.
        var lecturasDB = await db.Table<TareaLectura>().ToListAsync();
        if (lecturasDB != null && lecturasDB.Any())
        {
            // Extraer los campos necesarios para guardar los datos en la tabla de respaldo.
            var respaldo = new List<TareaRespaldo>();

            foreach (var lectura in lecturasDB)
            {
                // One line per reading in the form L;IdTarea;IdArticulo;Lectura. The quantity is
                // written with the default ToString formatting of its type.
                TareaRespaldo tr = new()
                {
                    Dato =
                            "L;" + lectura.IdTarea
                          + ";" + lectura.IdArticulo
                          + ";" + lectura.Lectura
                };

                respaldo.Add(tr);
            }

            // Llamar al Api para guardar los datos.
            var error = await ApiService.GrabarTareaRespaldo(respaldo);
            if (error != null && error != "0")
            {
                await BaseToast.ShowAlert("Error al Respaldar " + error);
            }
        }

        // Recuperar todas las series en la tabla TareaSerie.
        var seriesDB = await db.Table<TareaSerie>().ToListAsync();
        if (seriesDB != null && seriesDB.Any())
        {
            // Extraer los campos necesarios para guardar los datos en la tabla de respaldo.
            var respaldo = new List<TareaRespaldo>();

            foreach (var serie in seriesDB)
            {
                // One line per serial in the form S;IdTarea;IdArticulo;Serie.
                TareaRespaldo tr = new()
                {
                    Dato =
                            "S;" + serie.IdTarea
                          + ";" + serie.IdArticulo
                          + ";" + serie.Serie
                };

                respaldo.Add(tr);
            }

            // Llamar al Api para guardar los datos.
            var error = await ApiService.GrabarTareaRespaldo(respaldo);
            if (error != null && error != "0")
            {
                await BaseToast.ShowAlert("Error al Respaldar " + error);
            }
        }

        // Recuperar todos los conteos en la tabla ConteoCab
        var conteosDB = await db.Table<ConteoCab>().ToListAsync();
        if (conteosDB != null && conteosDB.Any())
        {
            // Extraer los campos necesarios para guardar los datos en la tabla de respaldo.
            var respaldo = new List<TareaRespaldo>();

            foreach (var conteo in conteosDB)
            {
                // One line per count in the form C;IdConteoVs;IdTarea;Descripcion. The Comentario
                // field with the warehouse prefix is not sent.
                TareaRespaldo tr = new()
                {
                    Dato =
                            "C;" + conteo.IdConteoVs
                          + ";" + conteo.IdTarea
                          + ";" + conteo.Descripcion
                };

                respaldo.Add(tr);
            }

            // Llamar al Api para guardar los datos.
            var error = await ApiService.GrabarTareaRespaldo(respaldo);
            if (error != null && error != "0")
            {
                await BaseToast.ShowAlert("Error al Respaldar " + error);
            }
        }
    }
}
