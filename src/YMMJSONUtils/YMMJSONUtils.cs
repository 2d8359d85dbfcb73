/*
 * Enums for JSON value kinds and float width, either Double or Single.
 */
using System;

using UnityEngine;

using LitJson;

namespace YMMJSONUtils
{
	public enum JObjectKind {
		Object,
		Array,
		String,
		Number,
		Boolean,
		Null
	}
	public enum FloatSize {
		Double,
		Single
	}
}
