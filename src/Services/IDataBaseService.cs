/*
 * Contract for the app's local store. It covers generic insert, update and delete of any model,
 * clearing of the configuration and item tables, and lookups of configuration rows, tasks, counts
 * and their readings. MauiProgram registers DataBaseService as a singleton, so every view model
 * that asks for this interface shares one instance.
 */
using ZenreDor.Models;

namespace ZenreDor.Services;

/// <summary>
/// The local SQLite store the view models and SyncWorkflow use; DataBaseService implements it.
/// </summary>
public interface IDataBaseService
{
    Task ClearConfigDB();
    Task ClearItemListDB();
    Task Insert<T>(T model);
    Task Insert<T>(List<T> models);
    Task InsertOnlyNews(List<ConteoCab> models);
    Task Update<T>(T model);
    Task Update<T>(List<T> models);
    Task Delete<T>(T model);
    Task DeleteInventoryCountAndRelatedTask(int idTarea, bool deleteConteoCab);
    Task BorrarConteo(int idConteo);
    Task<IEnumerable<Empresa>> GetCompanyList();
    Task<IEnumerable<TareaTipo>> GetTaskTypeList();
    Task<DepositoEmp> GetCompanyWarehouseByCompanyAndWarehouseId(int idCompany, int idWarehouse);
    Task<IEnumerable<Equipo>> GetEquipmentList();
    Task<int> GetItemListCount();
    Task<Articulo> GetItemById(string id, bool findInBarCodeTable);
    Task<int> GetBarCodeCount();
    Task<Deposito> GetWarehouseById(int id);
    Task<Parametro> GetParameterById(int id);
    Task<IEnumerable<ConteoCab>> GetInventoryCountList();
    Task<ConteoCab> GetInventoryCountByTaskId(int taskId);
    Task<Tarea> GetTaskByTaskId(int taskId);
    /// <summary>
    /// Login treats any non-null answer to a call with ConLecturas set to true as meaning there are
    /// tasks with readings in another warehouse.
    /// </summary>
    Task<IList<Tarea>> HayTareasOtrosDep(bool ConLecturas);
    Task<IEnumerable<Tarea>> GetTaskList();
    Task<TareaLectura> GetReadTaskByTaskIdAndItemId(int taskId, string ItemId);
    Task<TareaSerie> GetSerialTaskByTaskIdAndItemId(int taskId, string ItemId, string serialNumber);
    Task<IEnumerable<TareaLectura>> GetReadTaskListByTaskId(int taskId);
    Task<IEnumerable<TareaSerie>> GetSerialTaskListByTaskId(int taskId);
    /// <summary>
    /// The total that NewItemViewModel shows after each reading.
    /// </summary>
    Task<int> GetTotalInventoryCountByTaskId(int taskId);
    Task GrabarRespaldo();
}
