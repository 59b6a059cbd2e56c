/*
 * A table type for EncUpdatedStatus rows that the TypeConverter attribute ties to a JSON table
 * converter.
 */
using System.ComponentModel;
using UnityEngine;
using Saga.Common;
using Saga.Database;
using Saga.Security;

namespace AE {
[TypeConverter(typeof(JSONTableConverter<EncUpdatedStatusList, EncUpdatedStatus>))]
public class EncUpdatedStatusList : DbTable<EncUpdatedStatus>
{ }
}
