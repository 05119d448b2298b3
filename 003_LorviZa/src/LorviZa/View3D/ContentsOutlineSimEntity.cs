using System;
using System.Collections.Generic;
using UnityEngine;
using Battlehub.RTCommon;
using LorviZa.Model;

namespace LorviZa.View3D
{
    /// <summary>
    /// ContentArea 物件: the outline of a content area on the stage, with the projectors and
    /// cameras laid out on it. Written from its callers (Boot, ContentAreaMsg, UpdateObjectMsg).
    /// </summary>
    public class ContentsOutlineSimEntity : TransformEntity
    {
        public ContentsOutlineSimEntity(BaseObject data) : base(data)
        {
        }
    }
}
