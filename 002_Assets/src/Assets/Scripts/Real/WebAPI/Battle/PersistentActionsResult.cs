/*
 * Response wrapper that carries a persistent action list under the "actions" key; the constructor
 * gives Actions an empty list rather than null.
 */
using UnityEngine;
using Saga.Database;
using Saga.Database.Entities;

[System.ComponentModel.TypeConverter(typeof(JSONClassConverter<PersistentActionsResult>))]
public class PersistentActionsResult: DbBase {
  public PersistentActionsResult() {
    this.Actions = new PersistentActionList();
  }

  [Db("actions")]
  public PersistentActionList Actions { get; set; }
}
