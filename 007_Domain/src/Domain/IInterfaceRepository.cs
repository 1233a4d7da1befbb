/*
 * Stores interface aggregates and returns all of them.
 */
using System.Collections.Generic;

namespace MasterModbus.Domain;

/// <summary>
/// Хранилище интерфейсов
/// </summary>
internal interface IInterfaceRepository
{
    IEnumerable<InterfaceModel> GetAll();

    void Store(InterfaceModel aggregate);
}
