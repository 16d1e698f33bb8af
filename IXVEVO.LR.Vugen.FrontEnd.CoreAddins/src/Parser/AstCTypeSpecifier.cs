/*
 * Pairs a type kind with the text printed for it, which ToString returns; that text comes either
 * from the fixed table in the first constructor or straight from the caller.
 */
using System;

namespace IXVEVO.LR.Vugen.FrontEnd.CoreAddins.VuGenCBinding.Parser {
	internal class AstCTypeSpecifier : AstAbstractCNode {
		private readonly CType _ctype;
		private readonly string _typename;

		public CType AnsiCType {
			get {
				return _ctype;
			}
		}

		public string AnsiCTypeName {
			get {
				return _typename;
			}
		}

		/// <summary>
		/// Most kinds give their C keyword, Bool gives "BOOL", and TypeName, the only member
		/// without a case, falls back to "var" like any cast value.
		/// </summary>
		public AstCTypeSpecifier(CType ctype) {
			_ctype = ctype;

			switch (_ctype) {
				case CType.Void:
					_typename = "void";
					break;
				case CType.Char:
					_typename = "char";
					break;
				case CType.Short:
					_typename = "short";
					break;
				case CType.Int:
					_typename = "int";
					break;
				case CType.Long:
					_typename = "long";
					break;
				case CType.Float:
					_typename = "float";
					break;
				case CType.Double:
					_typename = "double";
					break;
				case CType.Signed:
					_typename = "signed";
					break;
				case CType.Unsigned:
					_typename = "unsigned";
					break;
				case CType.Bool:
					_typename = "BOOL";
					break;
				case CType.Complex:
					_typename = "Complex";
					break;
				case CType.Imaginary:
					_typename = "Imaginary";
					break;
				case CType.StructOrUnion:
					_typename = "StructOrUnion";
					break;
				case CType.EnumSpecifier:
					_typename = "enum";
					break;
				default:
					_typename = "var";
					break;
			}
		}

		/// <summary>
		/// Stores the given text as is, so a caller can print a name the table lacks; kind and text
		/// are not checked against each other.
		/// </summary>
		public AstCTypeSpecifier(CType ctype, string typename) {
			_ctype = ctype;

			_typename = typename;
		}

		public override string ToString() {
			return _typename;
		}

		public enum CType {
			Void,
			Char,
			Short,
			Int,
			Long,
			Float,
			Double,
			Signed,
			Unsigned,
			Bool,
			Complex,
			Imaginary,
			StructOrUnion,
			EnumSpecifier,
			TypeName
		}
	}
}
