/*
 * Pairs an entity list, initially empty, with an event that takes such a list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace LorviZa.View3D
{
public class TaskData
{
  public List<BaseEntity> Entities = new List<BaseEntity>();
  public UnityEvent<List<BaseEntity>> CallBack = new UnityEvent<List<BaseEntity>>();
}
}
