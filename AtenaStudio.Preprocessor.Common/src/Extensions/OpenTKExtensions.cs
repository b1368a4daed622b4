/*
 * Flattens an OpenTK Matrix4d row by row into 16 doubles, with element [i, j] landing at index i *
 * 4 + j.
 */
using OpenTK;

namespace AtenaStudio.Preprocessor.Extensions
{
	public static class OpenTKExtensions
	{
		public static double[] ToArray(this Matrix4d matrix)
		{
			double[] result = new double[16];

			for (int i = 0; i < 4; i++)
			{
				for (int j = 0; j < 4; j++)
				{
					result[j + i * 4] = matrix[i, j];
				}
			}

			return result;
		}
	}
}
