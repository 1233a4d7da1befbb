/*
 * Adds, finds and removes variable models by unique Guid, and lists all of them.
 */
using System;
using System.Collections.Generic;

namespace MasterModbus.Domain;

/// <summary>
/// Хранилище команд
/// </summary>
internal interface IVariableModelRepository
{
    VariableModel GetByUniqueId(Guid modelUniqueId);

    void Add(VariableModel model);

    void RemoveByUniqueId(Guid variableUniqueId);

    IEnumerable<VariableModel> GetAll();
}
