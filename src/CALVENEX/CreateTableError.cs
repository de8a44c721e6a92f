/*
 * Adds table-creation codes on top of ErrorBase's Success and Error. MaxTables has its own label,
 * while NotEnough has no case and is shown as "error".
 */
using UnityEngine;

namespace CALVENEX {
    public class CreateTableError : ErrorBase {

		public CreateTableError( int value ) : base( value ) { }

		public const int MaxTables = 3;
		public const int NotEnough = 4;

		public const int none = Success, notEnough = NotEnough;

		public override string ToString() {
			switch ( Value ) {
				case MaxTables: return "max tables";
				default: return new ErrorBase( Value ).ToString();
			}
		}
	}
}
