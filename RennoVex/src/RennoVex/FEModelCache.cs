/*
 * Owns a pointer to a native finite-element model loaded from a result file. The private
 * constructor leaves creation to CreateNewFromResultFile, which returns null when the file is
 * missing or loading gives no model. Dispose() releases the model through ReleaseModel;
 * Dispose(false) releases nothing.
 */
using System;

namespace RennoVex
{
	public partial class FEModelCache : IDisposable
	{
		private unsafe CCFEModel* model;

		private bool forceDisposing;

		private unsafe FEModelCache(CCFEModel* model)
		{
			this.model = model;
			forceDisposing = false;
		}

		public unsafe CCFEModel* GetFEModel()
		{
			return model;
		}

		public bool ForceDisposing
		{
			get
			{
				return forceDisposing;
			}
			set
			{
				forceDisposing = value;
			}
		}

		public unsafe static FEModelCache CreateNewFromResultFile(string resultFile, string modelName)
		{
			if (!System.IO.File.Exists(resultFile))
			{
				return null;
			}
			CCFEModel* modelHandle = loadFEModel(resultFile, modelName);
			if (modelHandle == null)
			{
				return null;
			}
			return new FEModelCache(modelHandle);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				ReleaseModel();
			}
		}

		public void Dispose()
		{
			Dispose(disposing: true);
			GC.SuppressFinalize(this);
			// KeepAlive keeps this object reachable until the release above has finished.
			GC.KeepAlive(this);
		}
	}
}
