/*
 * Creates one GameBoard over the root directory on first access and returns that same instance
 * afterwards.
 */
using System.IO;

using GameCore.Data;

namespace GameCore
{
	public static class DummyProvicer
	{
		private static GameBoard _Instance;
		
		public static GameBoard Instance => _Instance ?? (_Instance = new GameBoard(new DirectoryInfo("/")));
	}
}
