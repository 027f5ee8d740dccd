<!-- xml/battleconfig.php: the chip sets, each chip's picture (under the statics host) by its mana type. -->
<root>
  <chips id="default">
    <chip manaType="0" file="files/chips/0.png"/>
    <chip manaType="1" file="files/chips/1.png"/>
    <chip manaType="2" file="files/chips/2.png"/>
    <chip manaType="3" file="files/chips/3.png"/>
    <chip manaType="4" file="files/chips/4.png"/>
  </chips>
</root>
