/*
 * Sends one locally stored inventory task and its read and serial detail rows to the server, then
 * deletes the local data. When the task header is missing locally, it is rebuilt from the server
 * count given by IdConteoVs. Detail rows without a lot get one number from the numerator service,
 * are saved locally, and are then uploaded. Each upload must answer "0"; any other reply stops
 * with an alert and false and leaves local data in place.
 */
using ZenreDor.Models;
using ZenreDor.Services;
using ZenreDor.Services.Models;

namespace ZenreDor.Utils
{
    public static class SyncWorkflow
    {
        /// <summary>
        /// Sync inventory count and related task to server.
        /// </summary>
        /// <param name="dbService">Needed to access database.</param>
        /// <param name="idTarea">Tarea id to finish.</param>
        /// <param name="deleteInventory">True when to delete inventory after sync.</param>
        /// <param name="IdConteoVs">Server inventory count id, used when the task needs to be generated.</param>
        /// <returns>True when synchronous and false when no synchronous.</returns>
        public static async Task<bool> SyncInventoryCountAndTask(
            IDataBaseService dbService,
            int idTarea,
            bool deleteInventory,
            int IdConteoVs)
        {
            // The header must exist before syncing; when it is absent, it is rebuilt only if a
            // positive server count id is given.
            Tarea? currentTask = await dbService.GetTaskByTaskId(idTarea);
            if (currentTask == null)
            {
                // GrabarRespaldo runs before any rebuild attempt, even one that later fails.
                await dbService.GrabarRespaldo();
                if (IdConteoVs > 0)
                {
                    var conteoList = await ApiService.ConsConteoInv(IdConteoVs);
                    if (conteoList != null)
                    {
                        try
                        {
                            // Header fields come from the first count returned; every rebuilt task
                            // gets IdTipo 1.
                            var cTarea = new Tarea
                            {
                                IdTarea = idTarea,
                                Descripcion = conteoList.FirstOrDefault()!.Descripcion,
                                IdTipo = 1,
                                IdEmpresa = conteoList.FirstOrDefault()!.IdEmpresa,
                                IdDeposito = conteoList.FirstOrDefault()!.IdDeposito
                            };
                            await dbService.Insert(cTarea);

                            // Re-read after the insert so the rest of the method works with the
                            // stored row.
                            currentTask = await dbService.GetTaskByTaskId(idTarea);
                            if (currentTask == null)
                            {
                                await BaseToast.ShowAlert("Error al obtener Tarea Grabada " + idTarea.ToString());
                                return false;
                            }
                        }
                        catch (Exception ex)
                        {
                            await BaseToast.ShowAlert("Error al Grabar Cabezal Tarea " + idTarea.ToString() + " " + ex.Message);
                            return false;
                        }
                    }
                    else
                    {
                        await BaseToast.ShowAlert("Error al obtener Conteo de la Tarea " + idTarea.ToString());
                        return false;
                    }
                }
                else
                {
                    await BaseToast.ShowAlert("Error al obtener Tarea " + idTarea.ToString());
                    return false;
                }
            }

            // "0" means success; any other string becomes the alert text, and null falls back to
            // the generic message.
            var syncTask = await ApiService.SyncTask(currentTask);
            if (syncTask == null || syncTask != "0")
            {
                await BaseToast.ShowAlert(syncTask ?? "Error al Sincronizar Tarea " + idTarea.ToString());
                return false;
            }

            IEnumerable<TareaLectura> readTaskList = await dbService.GetReadTaskListByTaskId(idTarea);
            IEnumerable<TareaSerie> serialTaskList = await dbService.GetSerialTaskListByTaskId(idTarea);
            // A task with neither read nor serial rows counts as an error, after another
            // GrabarRespaldo call.
            if (!readTaskList.Any() && !serialTaskList.Any())
            {
                await dbService.GrabarRespaldo();
                await BaseToast.ShowAlert("Error al obtener Detalle de la Tarea " + idTarea.ToString());
                return false;
            }

            // One numerator value is fetched for the whole sync using the IdCompany preference, or
            // -1 when it is unset; a null or empty reply, or an Id of -1, stops before any row
            // changes.
            IEnumerable<NumeratorModel>? lotId = await ApiService.GetNumerator(Preferences.Get("IdCompany", -1), "CTL");
            if (lotId == null || !lotId.Any() || lotId.FirstOrDefault()!.Id == -1)
            {
                await BaseToast.ShowAlert("Error al obtener numerador: " + lotId?.FirstOrDefault()?.Desc + " ");
                return false;
            }
            
            if (readTaskList.Any())
            {
                foreach (var rt in readTaskList)
                {
                    // Only rows with Lote 0 take the new number; e.g. rows with Lote 0, 7, 0 and
                    // numerator 42 become 42, 7, 42.
                    if (rt.Lote == 0)
                    {
                        rt.Lote = lotId.FirstOrDefault()!.Id;
                    }
                }
                // Rows are saved before the upload, so if it fails they keep their lot and a later
                // run leaves them unchanged.
                await dbService.Update(readTaskList.ToList());
                var syncReadTaskList = await ApiService.SyncReadTaskList(readTaskList);
                if (syncReadTaskList == null || syncReadTaskList != "0")
                {
                    await BaseToast.ShowAlert(syncReadTaskList ?? "Error al Sincronizar Detalle de Tarea de Lectura " + idTarea.ToString());
                    return false;
                }
            }

            // Serial rows receive the same lot number as the read rows in this run.
            if (serialTaskList.Any())
            {
                foreach (var rt in serialTaskList)
                {
                    if (rt.Lote == 0)
                    {
                        rt.Lote = lotId.FirstOrDefault()!.Id;
                    }
                }
                
                await dbService.Update(serialTaskList.ToList());
                
                var syncSerialTaskList = await ApiService.SyncSerialTaskList(serialTaskList);
                if (syncSerialTaskList == null || syncSerialTaskList != "0")
                {
                    await BaseToast.ShowAlert(syncSerialTaskList ?? "Error al Sincronizar Detalle de Tarea de Serie" + idTarea.ToString());
                    return false;
                }
            }

            // This is reached only after every upload returned "0"; deleteInventory is passed on
            // to the local delete.
            await dbService.DeleteInventoryCountAndRelatedTask(idTarea, deleteInventory);
            await BaseToast.ShowToast("Sincronizacion Exitosa");
            return true;
        } //SyncInventoryCountAndTask
    } //SyncWorkflow class
} //namespace
