/*
 * Joins several layers into one. Among the given layers, the one with the smallest TreeLevel
 * survives; every geometric object of the others moves onto it, their child layers outside the
 * join are re-parented to it, and the others are removed. The class exposes one shared instance.
 * DoExecute takes either a plain layer list, which uses the command's own stamp and asks the user
 * to confirm, or the tuple built by TryParseScript, which skips the prompt and uses the script
 * execution stamp. Each change is recorded under that stamp, so Undo and Redo can replay it
 * through the listed collections before the layer tree is cleared, reloaded and redrawn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using GMO = AtenaStudio.Preprocessor.Data.GeometricModel;

namespace AtenaStudio.Preprocessor.Commands
{
    /// <summary>
    /// コマンド：レイヤーを結合
    /// </summary>
    public sealed class LayersJoinCommand : UndoableCommand, IScriptable
    {
        /// <summary>
        /// The single shared instance is created by the static constructor, and the private
        /// constructor keeps other code from creating more.
        /// </summary>
        private static readonly LayersJoinCommand _instance;

        static LayersJoinCommand()
        {
            _instance = new LayersJoinCommand();
        }

        /// <summary>
        /// コマンドのインスタンスを取得
        /// </summary>
        public static LayersJoinCommand Instance
        {
            get { return _instance; }
        }

        private LayersJoinCommand()
            : base(string.Empty)
        {
        }

        protected override void DoExecute(object parameter)
        {
            // A bare layer enumerable means an interactive call, so the command's own Stamp is
            // used and the confirmation dialog is shown.
            if (parameter is IEnumerable<Layer>)
            {
                this.joinLayers(parameter as IEnumerable<Layer>, this.Stamp, false);
            }
            else if (parameter is Tuple<bool, IEnumerable<Layer>>)
            {
                // This tuple shape is what TryParseScript produces, and only Item2 is used here;
                // the scripting flag passed on is always true.
                Tuple<bool, IEnumerable<Layer>> scriptParam = parameter as Tuple<bool, IEnumerable<Layer>>;
                this.joinLayers(scriptParam.Item2, ActiveState.StampOfScriptExecuteCommand, true);
            }
            else
            {
                // Any other type ends here, including null, because a null parameter fails both
                // type tests.
                throw new ArgumentException("Unsupported parameter.", "parameter");
            }
        }

        public override void Undo(CommandStamp stamp)
        {
            // This is the set of collections whose recorded changes for this stamp are rolled back
            // together, and it matches the list in Redo so both directions replay the same data.
            IPreprocessorCollection[] pickedCollections = new IPreprocessorCollection[] {
                DataCenter.Instance.GmPoints,
                DataCenter.Instance.GmCurves,
                DataCenter.Instance.GmSurfaces,
                DataCenter.Instance.GmSolids,
                DataCenter.Instance.GmInterfaces2d,
                DataCenter.Instance.GmInterfaces3d,
                DataCenter.Instance.Layers,
                DataCenter.Instance.AmConditions,
                DataCenter.Instance.AmMonitors,
                DataCenter.Instance.AmLoadCases, DataCenter.Instance.AmTasks, DataCenter.Instance.AmSelections,
                DataCenter.Instance.FEMeshTypeParams, DataCenter.Instance.FEMeshSizeParams, DataCenter.Instance.FEMeshExtrusionParams, DataCenter.Instance.FEMeshAdvancedParams,
            };

            // 自動的についてくる物
            // ・GmPoints
            // ・GmCurves
            // ・GmSurfaces
            // ・GmSolids
            // ・GmInterface2d
            // ・GmInterface3d
            // ・AmCondition
            // ・AmMonitor
            base.UndoAndLink(stamp, pickedCollections);

            // The tree is only refreshed when the layer view model exists; selections are cleared
            // before the reload so no selected node refers to a layer that undo has just restored
            // or removed.
            if (PreWindowManager.Instance.LayersVM != null)
            {
                // クリア
                PreWindowManager.Instance.LayersVM.SelectedNodes.Clear();
                PreWindowManager.Instance.LayersVM.RaiseNeedToReloadTree();
            }

            // 再描画
            RaiseForceToRedraw();
        }

        public override void Redo(CommandStamp stamp)
        {
            // This is the same collection set as in Undo, replayed forward for the stamp.
            IPreprocessorCollection[] pickedCollections = new IPreprocessorCollection[] {
                DataCenter.Instance.GmPoints,
                DataCenter.Instance.GmCurves,
                DataCenter.Instance.GmSurfaces,
                DataCenter.Instance.GmSolids,
                DataCenter.Instance.GmInterfaces2d,
                DataCenter.Instance.GmInterfaces3d,
                DataCenter.Instance.Layers,
                DataCenter.Instance.AmConditions,
                DataCenter.Instance.AmMonitors,
                DataCenter.Instance.AmLoadCases, DataCenter.Instance.AmTasks, DataCenter.Instance.AmSelections,
                DataCenter.Instance.FEMeshTypeParams, DataCenter.Instance.FEMeshSizeParams, DataCenter.Instance.FEMeshExtrusionParams, DataCenter.Instance.FEMeshAdvancedParams,
            };

            // 自動的についてくる物
            // ・GmPoints
            // ・GmCurves
            // ・GmSurfaces
            // ・GmSolids
            // ・GmInterface2d
            // ・GmInterface3d
            // ・AmCondition
            // ・AmMonitor
            base.RedoAndLink(stamp, pickedCollections);

            // This is the same tree refresh as in Undo, done after the data has been reapplied.
            if (PreWindowManager.Instance.LayersVM != null)
            {
                // クリア
                PreWindowManager.Instance.LayersVM.SelectedNodes.Clear();
                PreWindowManager.Instance.LayersVM.RaiseNeedToReloadTree();
            }

            // 再描画
            RaiseForceToRedraw();
        }

        /// <summary>
        /// スクリプト文字列に変換
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public string ToScript(object parameter)
        {
            if (parameter is IEnumerable<Layer>)
            {
                IEnumerable<Layer> layers = parameter as IEnumerable<Layer>;
                // Names are sorted, so the same set of layers gives the same script text in any
                // input order; for example, layers B and A are written as A, B. The inner call
                // joins the names, and the outer one labels that string "layers".
                string argsStr = ConvertHelper.ToStringSeparatedByComma(
                    new object[] { ConvertHelper.ToStringSeparatedByComma(layers.Select(l => l.Name).OrderBy(n => n).ToArray()) },
                    new string[] { "layers" },
                    new bool[] { true }
                );

                return ScriptManager.CreateScript(this.GetType().Name, argsStr);
            }

            // Only a layer enumerable can be scripted; the tuple form taken by DoExecute is
            // rejected here.
            throw new ArgumentException("Unsupported parameter.", "parameter");
        }

        public bool TryParseScript(object[] args, out object result)
        {
            result = null;

            // スクリプトからのパラメータ解析
            if (args.Length == 1)
            {
                // names
                string[] names;
                // Exactly one argument is accepted, and it must convert to an array of names; if
                // it doesn't, parsing fails and result stays null.
                if (!ConvertHelper.TryIronPythonListToStandardArray(args[0], out names, MessageDisplayType.MLCenter)) return false;

                // レイヤーの取得
                List<Layer> layers;
                // Every name must resolve to a layer in DataCenter.Layers, or parsing fails.
                if (!FindHelper.TryFindEntities(names, DataCenter.Instance.Layers, out layers, MessageDisplayType.MLCenter)) return false;

                result = new Tuple<bool, IEnumerable<Layer>>(true, layers);
                return true;
            }

            // Any argument count other than one is rejected.
            return false;
        }

        // 結合処理
        private void joinLayers(IEnumerable<Layer> layers, CommandStamp stamp, bool scripting)
        {
            // 可視/非表示をJoinで書き換えないように記憶する
            Layer layer = DataCenter.Instance.Layers.First(l => l.IsActive);
            // First throws if no layer is active, so at least one active layer is required. It is
            // saved to the stamp before anything changes so its prior state can be restored on
            // undo.
            DataCenter.Instance.Layers.Save(layer, stamp, true);

            // とりあえず先頭の要素で初期化、TreeLevelが小さいほうを選択
            Layer joinLayer = layers.First();
            // The comparison is strict, so ties keep the earliest layer; for levels 2, 1, 1 the
            // first level-1 layer wins. An empty input already throws at First.
            foreach (Layer l in layers)
            {
                if (l.TreeLevel < joinLayer.TreeLevel)
                {
                    joinLayer = l;
                }
            }

            // 結合予定のレイヤー
            var willDeleteLayers = new List<Layer>(layers);
            // This list holds every layer except the survivor; with a single input layer it is
            // empty, and the join only records a script.
            willDeleteLayers.Remove(joinLayer);

            // スクリプト実行から呼ばれものはスルー
            if (!scripting)
            {
                // ユーザーへの選択待ち
                string action = "Join layers";
                string title = "Do you really want to join " + ConvertHelper.ToStringSeparatedByComma(
                    willDeleteLayers.Select(n => n.Name).OrderBy(n => n).ToArray()) + " with \"" + joinLayer.Name + "\", which only remains?";
                // Any answer other than OK returns before any geometry or hierarchy change.
                if (MessageBoxStd.Show(MessageType.Question, action, title, MessageBoxButton.OKCancel) != MessageBoxResult.OK)
                {
                    return;
                }
            }

            // レイヤーに属するオブジェクトを結合先レイヤーに移動
            foreach (Layer willDeleteLayer in willDeleteLayers)
            {
                // The geometry is copied to an array first so the loop isn't affected if SetLayer
                // changes that collection while objects move.
                foreach (GMO.GmObject gmo in willDeleteLayer.AllGeometry.ToArray())
                {
                    gmo.SetLayer(joinLayer, true, true, stamp);
                }
            }

            // 階層の書き換え
            foreach (Layer willDeleteLayer in willDeleteLayers)
            {
                // 親から切り離し
                if (willDeleteLayer.ParentNode != null)
                {
                    // The layer is detached from its parent first, so the parent no longer lists a
                    // layer that is about to be removed.
                    willDeleteLayer.ParentNode.RemoveChildNode(willDeleteLayer, stamp);
                }

                // 子レイヤーを結合先へ付け替え
                foreach (Layer childLayer in willDeleteLayer.ChildNodes)
                {
                    // Children that are also being joined are skipped, so they aren't attached
                    // under the survivor just before their own removal.
                    if (!willDeleteLayers.Contains(childLayer))
                    {
                        // Both ends of the link are updated: the child's parent and the survivor's
                        // child list.
                        childLayer.SetParentNode(joinLayer, stamp);
                        joinLayer.AddChildNode(childLayer, stamp);
                    }
                }
            }

            // 可視/非表示を書き換え
            if (willDeleteLayers.Any(l => l.IsActive == true))
            {
                // 一つでも可視であれば、結合先のレイヤーを可視とする
                DataCenter.Instance.Layers.Save(joinLayer, stamp, true);
                // If any joined layer was active, the survivor becomes active; otherwise its state
                // is left as it was. The Save just before records the old value for undo.
                joinLayer.IsActive = true;
            }

            // レイヤーを削除
            foreach (Layer willDeleteLayer in willDeleteLayers)
            {
                // Layers are removed only after their geometry and children have been moved off
                // them.
                DataCenter.Instance.Layers.Remove(willDeleteLayer.Id, true, stamp);
            }

            // スクリプト登録
            string scriptStr = this.ToScript(layers);
            // The full original list, survivor included, is recorded so TryParseScript can rebuild
            // the same join; this happens for scripted runs too.
            ScriptManager.Instance.ScriptHistory.AddScript(scriptStr, true, true);

            // CommandHistoryへ登録
            if (!scripting) SendUndoSaved(this);

            // GUIの更新
            if (PreWindowManager.Instance.LayersVM != null)
            {
                // Active flags are refreshed in the view here after the join changed them; Undo
                // and Redo only clear and reload the tree.
                PreWindowManager.Instance.LayersVM.UpdateAllIsActive();

                // クリア
                PreWindowManager.Instance.LayersVM.SelectedNodes.Clear();
                PreWindowManager.Instance.LayersVM.RaiseNeedToReloadTree();
            }

            // 再描画
            PreWindowManager.Instance.RedrawAllViewports(false, true);
        }
    }
}
