/*
 * Declares one member, topOpen, which takes a single string argument.
 */
using SELSALIO.Models;
using SELSALIO.Common;

public interface ILGVTop
{
	void topOpen(string s);
}
