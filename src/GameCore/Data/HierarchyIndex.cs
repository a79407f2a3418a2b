/*
 * Builds a forest of role-holding NPCs, linking each one to the NPC named by its ParrentID, and
 * answers lookups and head counts over it. Parse makes one node per NPC whose Roll is not
 * Undefined and groups the nodes by parent ID. Each group becomes the Roll-sorted Participant list
 * of the matching node. Nodes whose parent is not among them stay roots and are returned sorted by
 * Roll.
 */
using GameCore.Define;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameCore.Data
{
    /// <summary>
    /// Depth is the Roll enum's numeric value, not the tree position, and MaxMember uses it as an
    /// index into HierarchySize.
    /// </summary>
    public class HierarchyIndex
    {
        /// <summary>
        /// 階層の深さを返す
        /// </summary>
        public int Depth => (byte)Roll;

        /// <summary>
        /// 下呼ぶ可能な人数（直下）
        /// </summary>
        public int MaxMember => GlobalConfiglation.HierarchySize[Depth];
        /// <summary>
        /// 役割を返す
        /// </summary>
        public RollType Roll { get; private set; }
        /// <summary>
        /// 配下を返す
        /// </summary>
        public List<HierarchyIndex> Participant { get; private set; }
        /// <summary>
        /// 親を返す
        /// </summary>
        public HierarchyIndex Parrent { get; private set; }

        public NpcData Npc;

        /// <summary>
        /// ヒエラルキーを生成
        /// </summary>
        /// <param name="npcs"></param>
        /// <returns></returns>
        public static HierarchyIndex[] Parse(IEnumerable<KeyValuePair<Guid, NpcData>> npcs)
        {
            // 役持ちのNPCリストインデックス化
            Dictionary<Guid, HierarchyIndex> HierarchyNpc = npcs.Where(e => e.Value.Roll != RollType.Undefined).ToDictionary(e => e.Key, e =>
            {
                HierarchyIndex h = new HierarchyIndex();
                h.Npc = e.Value;
                h.Roll = e.Value.Roll;
                return h;
            });

            foreach (var group in HierarchyNpc.GroupBy(e => e.Value.Npc.ParrentID))
            {
                HierarchyIndex index = null;
                // A group is skipped if its parent ID belongs to a role-less NPC or to no NPC at
                // all. Its members then keep a null Parrent and become roots.
                if (HierarchyNpc.TryGetValue(group.Key, out index))
                {
                    // Participant stays null on childless nodes, and the methods below handle that
                    // with the ?. operator.
                    index.Participant = group.Select(e => e.Value).OrderBy(e => e.Roll).ToList();

                    foreach (var h in group)
                    {
                        h.Value.Parrent = index;
                    }
                }
            }

            // Example: A has no parent, B is under A, and D is under a role-less NPC, so A and D
            // are returned.
            return HierarchyNpc.Where(e => e.Value.Parrent == null).Select(e => e.Value).OrderBy(e => e.Roll).ToArray();
        }

        /// <summary>
        /// 指定したサブツリーの中から指定したNpcを返す
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public HierarchyIndex GetHierarchyInSubTree(Guid id)
        {
            if (id == this.Npc.ID)
                return this;

           // Select is lazy, so FirstOrDefault stops at the first child subtree that contains the
           // id. Leaves and misses give null.
           return Participant?.Select(e => e.GetHierarchyInSubTree(id)).Where(e => e != null).FirstOrDefault();
        }

        /// <summary>
        /// ダイレクトの監視数
        /// </summary>
        /// <returns></returns>
        public int NumberDirect()
        {
            return Participant?.Count ?? 0;
        }

        /// <summary>
        /// ヒエラルキーに含まれる人数数
        /// </summary>
        /// <returns></returns>
        public int NumberHierarchy()
        {
            // Counts descendants, not this node. Example: A has children B and C, and B has child
            // D. B gives 1 and C gives 0, so A gives 2 + 1 = 3.
            return Participant?.Count() + Participant?.Sum(e => e.NumberHierarchy()) ?? 0;
        }
    }
}
