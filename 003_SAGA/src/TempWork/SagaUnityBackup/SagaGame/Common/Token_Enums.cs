/*
 * Two small enums, each numbering its two names 0 and 1.
 */
using System; using System.Collections.Generic; using System.Linq; using System.Text;
namespace Saga.Common { public enum TokenItemType { Unit, Item, }
    public enum TokenType { Random, Custom, }  
}
