/*
 * Root of the numbered error types: Success is 1 and Error is 2, and subclasses add codes from 3
 * up. The bool constructor maps true to Success and false to Error.
 */
using UnityEngine;
using NLExtensions;

namespace CALVENEX {
    public class ErrorBase : ExEnum {

		public const int Success = 1;
		public const int Error = 2;

		public ErrorBase( int value ) : base( value ) { }
		public ErrorBase( bool value ) : base( ( value ? Success : Error ) ) { }
		
		public override string ToString() {
			switch ( Value ) {
				case Success: return "success"; 
				case Error: return "error";
				default: return "error";
			}
		}


	}
}
