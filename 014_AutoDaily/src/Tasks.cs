using System.Threading.Tasks;

namespace AutoDaily {
    /// <summary>
    /// 非同期実行するタスクを管理するクラス。
    /// </summary>
    public class Tasks {
        // singleton
        private static Tasks instance;

        // タスク
        private Task task;

        private Tasks() {
            task = null;
        }

        public static Tasks Instance {
            get {
                // Created on first access.
                if (instance == null) {
                    instance = new Tasks();
                }
                return instance;
            }
        }

        public void Start() {
        }

        /// <summary>
        /// タスクの処理の終了を待って破棄する。
        /// </summary>
        public void Stop() {
            // Blocks the caller until the task finishes. A later Stop returns at once because task
            // is then null.
            if (task != null) {
                task.Wait();
                task = null;
            }
        }
    }
}
