/*
 * Defines a component whose Start and Update methods are empty, so it adds no behaviour.
 */
using System;


using com.torvinex.pangolin.config;
using com.torvinex.pangolin.model;
using UnityEngine;
using UnityEngine.UI;
using Action = System.Action;
using Random = UnityEngine.Random;

public class DroneChargeView : MonoBehaviour
{
  void Start()
  {
  }

  void Update()
  {
  }
}
