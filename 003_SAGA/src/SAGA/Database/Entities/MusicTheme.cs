/*
 * MusicTheme stores an audio filename as a database entity, and MusicThemeList is the table of
 * themes.
 */
using System.ComponentModel;
using Saga.Security;
using UnityEngine;

namespace Saga.Database.Entities
{
    [TypeConverter(typeof(JSONClassConverter<MusicTheme>))]
    public class MusicTheme : DbEntity
    {
        [Db("filename")]
        public string Filename { get; set; }
    }

    [TypeConverter(typeof(JSONTableConverter<MusicThemeList, MusicTheme>))]
    public class MusicThemeList : DbTable<MusicTheme>
    { }
}
