<!-- Battle Chaos's script (the BattleChaosXml param): t=info the building's pictures and texts; t=join and t=start
     error="0", the player waits in the queue. -->
<root error="0" pic="files/chaos/header.png" pic_second_page="files/chaos/await.png">
  <title>Battle Chaos</title>
  <description>Fight everyone at once.</description>
  <description_second_page>The last one standing wins.</description_second_page>
</root>
