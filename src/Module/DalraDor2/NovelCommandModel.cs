using DalraDor.File;

namespace DalraDor.Module.DalraDor2
{
	public class NovelCommandModel : CommandModel
	{
	}
}
