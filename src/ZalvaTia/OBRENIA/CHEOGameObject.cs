/*
 * Represents one exported scene node: a name, a transform, an active flag, its child nodes and its
 * attached components. Callers build the tree by filling m_ChildObjectList, attach components
 * through AddOBRENIAComponent, and later look them up by type with GetOBRENIAComponent.
 */
using System.Collections.Generic;
using ZalvaTia.Common;
using ZalvaTia.OBRENIAComponent;

namespace ZalvaTia.OBRENIA
{
    /// <summary>
    /// 出力するシーンのノード (呼び出し側が木を組み立て、コンポーネントを付ける)
    /// </summary>
    public class CHEOGameObject
    {
        public string m_Name { get; set; } = "";
        public HELTransform m_Transform { get; set; }
        public bool m_IsActive { get; set; } = true;
        public List<CHEOGameObject> m_ChildObjectList { get; set; } = new List<CHEOGameObject>();

        private List<IHEOComponent> m_ComponentList = new List<IHEOComponent>();

        public CHEOGameObject(string name, HELTransform transform)
        {
            m_Name = name;
            m_Transform = transform;
        }

        /// <summary>
        /// コンポーネントを付け、初期化する
        /// </summary>
        public void AddOBRENIAComponent(IHEOComponent component)
        {
            // Initialize runs before the component joins the list, so GetOBRENIAComponent never
            // hands back one that was added here but not yet initialized.
            component.Initialize();
            m_ComponentList.Add(component);
        }

        /// <summary>
        /// 付いているTのコンポーネント、無ければnull
        /// </summary>
        public T GetOBRENIAComponent<T>() where T : class
        {
            // Linear search in attach order: when several components match T, the first one
            // attached is returned.
            foreach (var component in m_ComponentList)
            {
                if (component is T target)
                {
                    return target;
                }
            }
            return null;
        }
    }
}
